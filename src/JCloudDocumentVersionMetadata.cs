/*
 * One version of a cloud document: a byte identifier, its modification time and whether it is
 * current.
 */
using UnityEngine;
using System;

public struct JCloudDocumentVersionMetadata
{
	public byte[] uniqueIdentifier;
	public DateTime modificationDate;
	public bool isCurrent;
};
