/// <summary>
/// Kind of external document change: added, changed or removed, numbered 0 to 2.
/// </summary>
public enum JCloudDocumentChangeType
{
	Added = 0,
    Changed = 1,
    Removed = 2,
}
