using System;

/// <summary>
/// Names a background of LevelBackgroundPathsProfile for a survival stage.
/// </summary>
[Serializable]
public class BackgroundWrapper
{
    public string BackgroundName;
}
