/// <summary>
/// Error codes for cloud document operations, numbered explicitly from 0 to 10.
/// </summary>
public enum JCloudDocumentError
{
	PluginError = 0,
	InvalidArguments = 1,
	DocumentNotFound = 2,
	OverwriteError = 3,
	NativeError = 4,
	CloudUnavailable = 5,
	InvalidVersionIdentifier = 6,
	InvalidVersionsHash = 7,
	DownloadTimeout = 8,
	InvalidPlatform = 9,
	SyncError = 10
}
