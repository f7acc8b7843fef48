namespace QuestAndEvents
{
    /// <summary>
    /// One daily quest is handed out for each difficulty.
    /// </summary>
    public enum QuestDifficulty
    {
        Easy,
        Medium,
        Hard,
    }
}
