/// <summary>
/// Cloud document states, numbered 0 to 4: closed, opening, normal, in conflict and editing
/// disabled.
/// </summary>
public enum JCloudDocumentState
{
	JCloudDocumentStateClosed = 0,
    JCloudDocumentStateOpening = 1,
    JCloudDocumentStateNormal = 2,
    JCloudDocumentStateInConflict = 3,
    JCloudDocumentStateEditingDisabled = 4
}
