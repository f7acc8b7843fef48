namespace UniversalLib
{
    /// <summary>
    /// What the server does when its progress and the device's differ.
    /// </summary>
    public enum ProgressHandling
    {
        DoNotMakeActionInDialog,
        UseNewerProgress,
        UseBackupProgress
    }
}
