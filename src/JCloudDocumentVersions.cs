/*
 * A cloud document's version list, paired with a versions hash string.
 */
using UnityEngine;

public struct JCloudDocumentVersions
{
	public string versionsHash;
	public JCloudDocumentVersionMetadata[] versionsMetadata;
};
