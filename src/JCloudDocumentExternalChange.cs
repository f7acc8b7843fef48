/*
 * An externally changed cloud document: its path and whether it was added, changed or removed.
 */
using UnityEngine;

public struct JCloudDocumentExternalChange
{
	public string path;
	public JCloudDocumentChangeType change;
};
