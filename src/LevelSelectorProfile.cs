using UnityEngine;

/// <summary>
/// Look and timing of the level markers on the map (Resources "DesignData/GUI/LevelSelectorProfile").
/// </summary>
public class LevelSelectorProfile : ScriptableObject
{
    public Material UnknownMedalMaterial;
    public Material MobMedalMaterial;

    public Color OpenedLevelColor = Color.white;
    public Color ClosedLevelColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    public Color GoldLevelColor = Color.yellow;

    /// <summary>
    /// Largest swing, in degrees, of the medal of the last opened level.
    /// </summary>
    public float MaxOpenedLevelAngle = 10f;
    /// <summary>
    /// Seconds for one swing of the medal of the last opened level.
    /// </summary>
    public float OpenedLevelRotationInterval = 1f;
    public float CurrentLevelRotationSpeed = 90f;

    /// <summary>
    /// Seconds between two dots turning to the opened colour when a level opens.
    /// </summary>
    public float DotsColorChangeInterval = 0.1f;
    public float MedalTextureChangeDelay = 0.5f;
    public GameObject OpenLevelEffectPrefab;
}
