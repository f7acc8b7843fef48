using UniversalLib;
using UnityEngine;

/// <summary>
/// One skill asset (Resources "DesignData/Skills/&lt;name&gt;"). The asset name is the id kept in
/// the player's progress; NameKey and DescriptionKey are localization keys. A skill is charged by
/// KillCount kills and casts its Buff.
/// </summary>
public class SkillProfile : ScriptableObject
{
    public string NameKey = string.Empty;
    public string DescriptionKey = string.Empty;
    public Sprite IconSprite;
    public BuffProfile Buff;

    /// <summary>
    /// Kills needed to charge the skill. KillCountDecreasePerLostHp lowers it for every health
    /// point the character has lost, but never below MinKillCount.
    /// </summary>
    public int KillCount = 10;
    public int MinKillCount;
    public int KillCountDecreasePerLostHp;

    /// <summary>
    /// Position of the skill in the skill selector, lowest first.
    /// </summary>
    public int OpenOrderId;
    public bool IsAllowedEverywhere;
    /// <summary>
    /// The skill is never opened by a level and can only be bought.
    /// </summary>
    public bool BuyOnly;
    public IngameCurrencyPurchase Purchase;

    public GameObject SkillSelectorParticlePrefab;
}
