/*
 * Chooses and shows special-offer pack dialogs. The order of _packTypes ranks the packs. Buyers of
 * the wallet offer are offered the next rank above their best purchased pack, or a same-tier pack
 * of higher rank. Other players get a random pack matching their level count. Dialogs open once at
 * startup, on resume after more than 30 s away, or after deaths and when out of lives. The
 * singleton loads the dialog prefab and pack assets once in Awake, and the countdown for the last
 * opened pack runs from the time that singleton was created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UniversalLib;

/// <summary>
/// Отвечает за показ разных спицальных предложений.
/// </summary>
public class SpecialOfferController : MonoBehaviour
{
    public static SpecialOfferController Instance;

    public const string NotFirstStart = "so_first_start";
    public const string DialogTag = "so_tag";
    /// <summary>
    /// A resume counts as a new visit only after a pause longer than this many seconds.
    /// </summary>
    private const int GraceSeconds = 30;

    /// <summary>
    /// Rank order used for upgrades: a higher index is the better pack.
    /// </summary>
    private readonly List<IngameCurrencyPurchase> _packTypes = new List<IngameCurrencyPurchase>
    {
        IngameCurrencyPurchase.SpecialOffer_paklon,
        IngameCurrencyPurchase.SpecialOffer_farmer,
        IngameCurrencyPurchase.SpecialOffer_vampire,
        IngameCurrencyPurchase.SpecialOffer_superhero,
        IngameCurrencyPurchase.SpecialOffer_slayer
    }; //турки при них покупать будут. Можно было использовать pack test id , но, если проверку сломают, будет голяк.

    private GameObject _dialogPrefab;
    private bool _isOnResumeAllowedInSession = false;

    private int _deathInRowCount;
    private MainPackShopItem[] _packItems;
    private bool _isStartDialogShown;

    private DateTime _pauseTime;

    /// <summary>
    /// Когда мы вернемся из спеицального предложения, будет отматываться назад время до момента возврата из паузы,
    /// поэтому все задержки придется привязать вот к этой дате.
    /// </summary>
    public DateTime CountDownStartTime { get; private set; }

    /// <summary>
    /// Последний пак, который мы видели. Он сделан для паков, которые нельзя показывать после смены показывает серия.
    /// Также, если мы посмотрели страничку чего-то, что подразумевает наличие триал пака, то он пойдет туда же.
    /// </summary>
    public MainPackShopItem LastOpenedPack { get; set; }

    public bool IsOnResumeDisplayAllowed { get; set; }

    public bool IsOnResumeAllowedInSession
    {
        get { return _isOnResumeAllowedInSession; }
        set
        {
            // Setting this to false also closes any open special-offer dialog.
            if (!value && FatalFight.Shop.SpecialOffersDialog.Instance != null)
            {
                FatalFight.Shop.SpecialOffersDialog.Instance.Close();
            }
            _isOnResumeAllowedInSession = value;
        }
    }



    public bool IsAdsAllowed { get; set; }

    void Awake()
    {
        IsOnResumeDisplayAllowed = true;
        IsOnResumeAllowedInSession = true;

        if (Instance == null)
        {
            // Only the first instance loads data and sets the countdown start; a later instance
            // logs a warning and stays empty.
            CountDownStartTime = DateTime.Now;
            _dialogPrefab = Resources.Load<GameObject>("GUI/Dialogs/SpecialOffersDialog");
            _packItems = Resources.LoadAll<MainPackShopItem>("DesignData/Shops/ItemPacks");
            // The second-to-last loaded pack is used as the default last opened pack, which needs
            // at least two packs to be loaded.
            LastOpenedPack = _packItems[_packItems.Length - 2];
            Instance = this;
        }
        else
        {
            Debug.LogWarning("Second instance of SpecialOfferController found");
            return;
        }
    }

    /// <summary>
    /// Проверкой должна заниматься панель
    /// </summary>
    public void ShowStartScreenDialog()
    {
        if (_isStartDialogShown)
        {
            return;
        }
        if (PlayerPrefs.HasKey(NotFirstStart) && FatalFight.Shop.SpecialOffersDialog.Instance == null)
        {
            TryShowStartUpDialog();
        }
        // Marked as shown even when nothing opened, so the check runs only once per controller
        // lifetime.
        _isStartDialogShown = true; //блокируем повторные проверки, так как иначе на некст сцене окно будет открываться.
    }

    private void OnApplicationPause(bool pause)
    {
        AdController.ResetTime();
        IsAdsAllowed = !pause;
        int pauseDuration = 0;
        if (pause)
        {
            _pauseTime = DateTime.Now;
        }
        else
        {
            // Seconds spent paused, measured from the time saved when the pause started.
            pauseDuration = (int)(DateTime.Now - _pauseTime).TotalSeconds;
        }



        if (!pause
            && FatalFight.Shop.SpecialOffersDialog.Instance == null
            && IsOnResumeDisplayAllowed
            && IsOnResumeAllowedInSession
            && PlayerPrefs.HasKey(NotFirstStart)
            && pauseDuration > GraceSeconds
        )
        {
            IsAdsAllowed = false;
            TryShowStartUpDialog();
        }

        if (!pause)
        {
            // Any resume allows resume dialogs again in the session, after the check above.
            IsOnResumeAllowedInSession = true;
        }
    }

    private void Update()
    {
    }

    public void OnDeathEvent()
    {
        _deathInRowCount++;
    }

    public void OnCombatStarted()
    {
        _deathInRowCount = 0;
    }

    public void OnDialogShown()
    {
    }

    public bool IsUserPathetic()
    {
        // True on the 1st, 3rd and 5th death in a row since the last combat start.
        return _deathInRowCount == 1 || _deathInRowCount == 3 || _deathInRowCount == 5;
    }

    public FatalFight.Shop.SpecialOffersDialog TryShowNoLivesPackDialog(GameObject parent)
    {
        // Only an exact count of zero lives shows the pack.
        if(LiveController.Instance.Lives != 0)
        {
            return null;
        }

        return ShowPatheticDialog(parent);
    }

    private MainPackShopItem findNoLivesPack()
    {
        return FindPackByType(IngameCurrencyPurchase.SpecialOffer_vampire);
    }

    public FatalFight.Shop.SpecialOffersDialog TryShowPatheticDialog(GameObject parent)
    {
        if (!IsUserPathetic())
        {
            return null;
        }
        return ShowPatheticDialog(parent);

    }

    public void TryShowStartUpDialog()
    {
        MainPackShopItem properPack = GetProperOfferPack();

        if (properPack == null)
        {
            return;
        }

        // The main menu shows the dialog if present; otherwise it is added under the object named
        // "Near UI Root", and nothing is shown if that object is missing.
        if (MainMenuController.Instance != null)
        {
            MainMenuController.Instance.ShowSpecialOfferDialog(properPack);
        }
        else
        {
            GameObject canvs = GameObject.Find("Near UI Root");
            if (canvs == null)
            {
                return;
            }
            FatalFight.Shop.SpecialOffersDialog dialog = NGUITools.AddChild(canvs, _dialogPrefab).GetComponent<FatalFight.Shop.SpecialOffersDialog>();
            if (dialog != null)
            {
                dialog.TargetItem = properPack;
                dialog.name = DialogTag;
                dialog.ShouldCloseItselfOnback = true;
            }
        }

    }

    public MainPackShopItem GetProperOfferPack()
    {
        // Players without the wallet offer purchase get a pack chosen by level progress.
        if (!InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems.PurchasedItems.Contains(IngameCurrencyPurchase.WalletOfferPurchased))
        {
            return GetProgressBasedPack();
        }

        MainPackShopItem lastPurchased = GetHighestRankPurchasedPack();
        if (lastPurchased == null)
        {
            return GetProgressBasedPack();
        }

        MainPackShopItem aimedPack = lastPurchased;
        // Aims one rank above the best purchased pack; if that pack is already the top rank, the
        // aim stays on it.
        for (int i = 0; i < _packTypes.Count; i++)
        {
            if (_packTypes[i] == lastPurchased.IngamePurchaseType && i + 1 < _packTypes.Count)
            {
                aimedPack = FindPackByType(_packTypes[i + 1]);
                break;
            }
        }

        // A jump of more than one tier is too steep, so the purchased pack is offered again.
        if (aimedPack.HighestTier - lastPurchased.HighestTier > 1)
        {
            return lastPurchased;
        }

        List<MainPackShopItem> sameTierItems = FindSameTierHigherItems(aimedPack); //один итем - тоже весьма вероятно
        if (sameTierItems != null && sameTierItems.Count > 0)
        {
            // The aimed pack joins its higher-ranked same-tier alternatives and one is picked at
            // random; Random.Range excludes its upper bound.
            sameTierItems.Add(aimedPack);
            return sameTierItems[UnityEngine.Random.Range(0, sameTierItems.Count)];
        }

        return aimedPack;
    }

    private List<MainPackShopItem> FindSameTierHigherItems(MainPackShopItem currentPack)
    {
        List<MainPackShopItem> ret = new List<MainPackShopItem>();
        int currentPackIndex = _packTypes.FindIndex((a) => a == currentPack.IngamePurchaseType);
        foreach (MainPackShopItem pack in _packItems)
        {
            // Packs not in _packTypes get index −1 and so never rank above a listed pack.
            int index = _packTypes.FindIndex((a) => a == pack.IngamePurchaseType);
            for (int i = 0; i < pack.Tiers.Length; i++)
            {
                // A pack qualifies if any of its tiers equals the aimed pack's lowest tier and it
                // ranks higher.
                if(pack.Tiers[i] == currentPack.LowestTier && index > currentPackIndex)
                {
                    ret.Add(pack);
                    break;
                }
            }
        }

        return ret;
    }

    private MainPackShopItem GetHighestRankPurchasedPack()
    {
        List<MainPackShopItem> purchasedPacks = new List<MainPackShopItem>();
        foreach (IngameCurrencyPurchase type in InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems.PurchasedItems)
        {
            if (_packTypes.Contains(type))
            {
                purchasedPacks.Add(FindPackByType(type));
            }
        }

        if (purchasedPacks.Count == 0)
        {
            return null;
        }

        // Keeps the purchased pack with the highest _packTypes index; on a tie the first found
        // wins.
        MainPackShopItem lastPurchased = purchasedPacks[0];
        int currentPackIndex = _packTypes.FindIndex((i) => i == lastPurchased.IngamePurchaseType);

        foreach (MainPackShopItem pack in purchasedPacks)
        {
            int index = _packTypes.FindIndex((i) => i == pack.IngamePurchaseType);
            if (index > currentPackIndex)
            {
                lastPurchased = pack;
                currentPackIndex = index;
            }
        }
        return lastPurchased;
    }

    private MainPackShopItem FindPackByType(IngameCurrencyPurchase packType)
    {
        foreach (MainPackShopItem item in _packItems)
        {
            if (item.IngamePurchaseType == packType)
            {
                return item;
            }
        }

        return null;
    }

    private MainPackShopItem GetProgressBasedPack()
    {
        int locationLevel = 0;

        foreach (string levelName in InGameData.Instance.Progress.PlayerProgress.Progress.Keys)
        {
            string level = InGameData.Instance.Progress.PlayerProgress.Progress[levelName].LevelName;
            // Counts progress entries whose level name lacks "gate" as the player's level.
            if (!level.Contains("gate"))
            {
                locationLevel++;
            }
        }

        List<MainPackShopItem> validPacks = new List<MainPackShopItem>();
        foreach (MainPackShopItem item in _packItems)
        {
            // Keeps packs whose level range, bounds included, contains that count; one is picked
            // at random.
            if (locationLevel >= item.MinLevel && locationLevel <= item.MaxLevel)
            {
                validPacks.Add(item);
            }
        }

        if (validPacks.Count == 0)
        {
            Debug.LogWarning("No valid offers found");
            return null;
        }

        return validPacks[UnityEngine.Random.Range(0, validPacks.Count)];

    }

    public FatalFight.Shop.SpecialOffersDialog ShowPatheticDialog(GameObject parent)
    {
        MainPackShopItem selectedItem = GetHighestRankPurchasedPack();
        int selectedItemIndex = -1;
        if (selectedItem != null)
        {
            // Steps one rank above the best purchase unless it is already last. Anything below the
            // vampire rank, including no purchase (−1), is raised to the vampire pack. Examples:
            // the first pack becomes the second, which becomes vampire; vampire becomes the next
            // pack; the last pack stays.
            selectedItemIndex = _packTypes.FindIndex(i => i == selectedItem.IngamePurchaseType);
            if (selectedItemIndex + 1 < _packTypes.Count)
            {
                selectedItemIndex++;
                selectedItem = FindPackByType(_packTypes[selectedItemIndex]);
            }
        }
        int noLivesItemIndex = _packTypes.FindIndex(i => i == IngameCurrencyPurchase.SpecialOffer_vampire);

        if (selectedItemIndex < noLivesItemIndex)
        {
            selectedItem = FindPackByType(IngameCurrencyPurchase.SpecialOffer_vampire);
        }

        FatalFight.Shop.SpecialOffersDialog dialog = NGUITools.AddChild(parent, _dialogPrefab).GetComponent<FatalFight.Shop.SpecialOffersDialog>();
        dialog.TargetItem = selectedItem;

        return dialog;
    }

    public int SecondsUntillPreviousSaleExpires
    {
        get
        {
            // Countdown for the last opened pack, measured from CountDownStartTime; −1 if there is
            // none.
            MainPackShopItem item = Instance.LastOpenedPack;
            if (item == null)
            {
                return -1;
            }
            int all = item.CountdownSeconds;
            int elapsed = (int) (DateTime.Now - Instance.CountDownStartTime).TotalSeconds;

            // After the main countdown, the clock restarts with the extra seconds added. Example:
            // countdown 100, extra 50: at 30 s it returns 70; at 120 s it returns 150 − 20 = 130;
            // at 400 s, 300 mod 150 = 0 gives 150.
            if (elapsed > item.CountdownSeconds)
            {
                elapsed -= item.CountdownSeconds;
                all = item.CountdownSeconds + item.ExtraSeconds;
            }
            //все предусмотренные задержки завершились, если время еще вышло, не останавливаем таймер, а просто считаем по второму кругу.
            if (elapsed > all)
            {
                elapsed %= all;
            }
            return all - elapsed; //пропущенные задержки
        }
    }
}
