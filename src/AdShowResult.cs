/// <summary>
/// Three possible outcomes of showing an ad: it failed, was skipped, or it finished.
/// </summary>
public enum AdShowResult {
    Failed,
    Skipped,
    Finished
}
