using System.Collections.Generic;
using System.Linq;
using UniversalLib;
using UnityEngine;

/// <summary>
/// Base of the booster assets (Resources "DesignData/Boosters"). The owned amount is a consumable
/// of the player's progress keyed by ConsumableType; the usage count, which decides the booster's
/// level, and the popup flags are kept on the device under the same key.
/// </summary>
public abstract class AbstractBoosterProfile : ScriptableObject
{
    public const string BoosterProfilesPath = "DesignData/Boosters";

    public string NameKey = string.Empty;
    /// <summary>
    /// One description a level: DescriptionKeys[Level - 1].
    /// </summary>
    public string[] DescriptionKeys = new string[0];
    public string SpriteName = string.Empty;
    public Sprite Sprite;
    public Color NotificationColor = Color.white;
    public GameObject SelectionEffectPrefab;
    public bool ShowActivationPopup;

    /// <summary>
    /// Unique key of the booster among the consumables; each booster kind starts with its own.
    /// </summary>
    public ConsumableType ConsumableType;

    /// <summary>
    /// What is bought when the booster is chosen with none left; its price is the price table's.
    /// </summary>
    public IngameCurrencyPurchase Purchase;

    public ConsumableType PriceType
    {
        get { return IngamePrices.Current.Prices[Purchase].Type; }
    }

    public int Price
    {
        get { return IngamePrices.Current.Prices[Purchase].Value; }
    }

    /// <summary>
    /// Usages needed on each level to reach the next one: with {2, 3} the booster is level 1 for
    /// its first two usages, level 2 for the next three and level 3 from then on.
    /// </summary>
    public int[] UsagesToLevelUp = new int[0];

    /// <summary>
    /// Completing this level opens the booster; without it the booster is open from the start.
    /// </summary>
    public LevelInfo OpenedLevel;

    private string TotalUsagesKey { get { return "Booster." + ConsumableType + ".TotalUsages"; } }
    private string IsNewBoosterKey { get { return "Booster." + ConsumableType + ".IsNew"; } }
    private string IsRecievedNewUpgradeLevelKey { get { return "Booster." + ConsumableType + ".NewUpgradeLevel"; } }

    public static IEnumerable<AbstractBoosterProfile> LoadAllBoosterProfiles()
    {
        return Resources.LoadAll<AbstractBoosterProfile>(BoosterProfilesPath);
    }

    public int Amount
    {
        get
        {
            return InGameData.Instance == null ? 0 : InGameData.Instance.Progress.PlayerProgress.GetConsumable(ConsumableType);
        }
        set
        {
            InGameData.Instance.Progress.PlayerProgress.SetConsumable(ConsumableType, Mathf.Max(0, value));
        }
    }

    /// <summary>
    /// A usage that lifts the booster to a new level raises IsRecievedNewUpgradeLevel, so the
    /// selection dialog tells about it.
    /// </summary>
    public int TotalUsages
    {
        get
        {
            return EncryptedPlayerPrefs.GetObject(TotalUsagesKey, 0);
        }
        set
        {
            var oldLevel = Level;
            EncryptedPlayerPrefs.SetObject(TotalUsagesKey, Mathf.Max(0, value));
            if (Level > oldLevel)
            {
                IsRecievedNewUpgradeLevel = true;
            }
        }
    }

    public bool IsNewBooster
    {
        get { return EncryptedPlayerPrefs.GetObject(IsNewBoosterKey, false); }
        set { EncryptedPlayerPrefs.SetObject(IsNewBoosterKey, value); }
    }

    public bool IsRecievedNewUpgradeLevel
    {
        get { return EncryptedPlayerPrefs.GetObject(IsRecievedNewUpgradeLevelKey, false); }
        set { EncryptedPlayerPrefs.SetObject(IsRecievedNewUpgradeLevelKey, value); }
    }

    /// <summary>
    /// 1-based, from 1 to UsagesToLevelUp.Length + 1.
    /// </summary>
    public int Level
    {
        get { return GetLevel(TotalUsages); }
    }

    /// <summary>
    /// The level before the latest usage. A booster is used when the level starts, so the booster
    /// plays at the level it had when it was chosen.
    /// </summary>
    public int PrevUsageLevel
    {
        get { return GetLevel(TotalUsages - 1); }
    }

    /// <summary>
    /// Usages left on the current level; 0 on the top level.
    /// </summary>
    public int RemainingUsagesToLevelUp
    {
        get
        {
            var usages = TotalUsages;
            foreach (var step in UsagesToLevelUp)
            {
                if (usages < step)
                {
                    return step - usages;
                }

                usages -= step;
            }

            return 0;
        }
    }

    public bool IsOpened
    {
        get
        {
            if (OpenedLevel == null)
            {
                return true;
            }

            var levelName = string.IsNullOrEmpty(OpenedLevel.LevelName) ? OpenedLevel.name : OpenedLevel.LevelName;
            return InGameData.Instance != null
                && InGameData.Instance.Progress.PlayerProgress.Progress.ContainsKey(levelName);
        }
    }

    public abstract AbstractBooster CreateBooster();

    /// <summary>
    /// Adds the booster component next to the BoosterController and initializes it from this
    /// profile.
    /// </summary>
    protected AbstractBooster CreateBooster<TBooster, TProfile>(TProfile profile)
        where TBooster : BoosterBase<TProfile>
        where TProfile : AbstractBoosterProfile
    {
        var booster = BoosterController.Instance.gameObject.AddComponent<TBooster>();
        booster.Init(profile);
        return booster;
    }

    private int GetLevel(int usages)
    {
        var level = 1;
        foreach (var step in UsagesToLevelUp)
        {
            if (usages < step)
            {
                break;
            }

            usages -= step;
            level++;
        }

        return level;
    }
}
