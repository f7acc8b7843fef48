/*
 * Game mode with the base behavior under its tutorial mode name.
 */
using UnityEngine;

public class TutorialMode : GameModeBase<TutorialModeProfile>
{
    #region Properties

    public override string ModeName
    {
        get { return "tutorial_mode_name"; }
    }

    #endregion
}
