/// <summary>
/// What the buttons after a won level do.
/// </summary>
public static class ButtonEvent
{
    /// <summary>
    /// After a campaign level the map opens with the camera on the next level. After an arena run
    /// the menu opens the arena picker again.
    /// </summary>
    public static void NextLevel()
    {
        if (Global.Instance.IsSurvival)
        {
            MainMenuController.ShowArenaDialogAtLoad = true;
        }
        else
        {
            InGameData.Instance.OpenNextLevelDialog = true;
        }

        CombatSceneGuiMap.Instance.OnGuiGotoMainMenu();
    }

    /// <summary>
    /// Plays the same level again at once.
    /// </summary>
    public static void InstantRestart()
    {
        CombatSceneGuiMap.Instance.OnGuiInstantRestartLevel();
    }
}
