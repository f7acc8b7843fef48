/*
 * Combat HUD settings: hit-hint sprites for each side and hit quality, arrow and highlight
 * colours, arrow textures, and the hit-range show/hide duration.
 */
using UnityEngine;

public class CombatSceneGUIProfile : ScriptableObject
{
    public Sprite LeftNormalHitHintSprite;
    public Sprite RightNormalHitHintSprite;
    public Sprite LeftFlawlessHitHintSprite;
    public Sprite RightFlawlessHitHintSprite;

    /// <summary>
    /// The three-argument Color constructor sets alpha to 1, so (1, 0.5, 1) is opaque pinkish
    /// magenta and (0, 0, 0.5) is opaque dark blue.
    /// </summary>
    public Color NormalLeftArrowsColor = new Color(1, 0.5f, 1);
    public Color NormalRightArrowsColor = new Color(0, 0, 0.5f);

    public Color NormalLeftHighlightColor = new Color(1, 0.5f, 1);
    public Color NormalRightHighlightColor = new Color(0, 0, 0.5f);

    public Color KiStrikesHighlightColor = Color.red;
    public Color KiStrikesArrowsColor = Color.red;

    public Texture2D NormalArrowsTexture;
    public Texture2D FlawlessArrowsTexture;

    public float HideShowHitRangeDuration = 0.5f;
}
