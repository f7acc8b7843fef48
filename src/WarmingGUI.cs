/*
 * Fills the mode name label and type icon from the current game mode at Start, falling back to the
 * "mob" key when there is no mode. Each LateUpdate then hides one of two object groups according
 * to Type; All hides neither. Type is not serialized, so it is set from code and defaults to All.
 */
using System;
using UnityEngine;

public class WarmingGUI : MonoBehaviour
{
    public GameObject[] FightObjects = new GameObject[0];
    public GameObject[] ModeNameObjects = new GameObject[0];

    public UIAtlas Atlas;
    public UILabel ModeName;
    public UISprite ModeTypeSprite;

    [NonSerialized]
    public ShownParts Type;

    void Start()
    {
        var global = Global.Instance;
        var gameMode = GameModeController.Instance.CurrentGameMode;
        
        if (ModeName != null)
        {
            ModeName.text = Localization.Get(gameMode == null ? "mob" : gameMode.ModeName);
        }
        // Without a game mode the icon keeps whatever sprite it already had.
        if (gameMode != null && Atlas != null && ModeTypeSprite != null)
        {
            ModeTypeSprite.atlas = Atlas;
            ModeTypeSprite.spriteName = gameMode.IconName;
        }
    }

    void LateUpdate()
    {
        // Если только FightObjects...
        if (Type == ShownParts.FightOnly)
        {
            // Repeated every frame, so an object re-enabled elsewhere is hidden again at this
            // LateUpdate.
            foreach (var obj in ModeNameObjects)
            {
                NGUITools.SetActive(obj, false);
            }
        }

        // Если только ModeNameObjects...
        if (Type == ShownParts.ModeNameOnly)
        {
            foreach (var obj in FightObjects)
            {
                NGUITools.SetActive(obj, false);
            }
        }
    }

    public enum ShownParts
    {
        All,
        FightOnly,
        ModeNameOnly
    }
}
