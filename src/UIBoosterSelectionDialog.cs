/*
 * Runs the booster selection screen shown before a level. Start replaces placeholder containers
 * with booster slots for opened profiles, shows upgrade popups one at a time and starts a blinking
 * character portrait. The gold and silver labels show the player's balance minus the amounts
 * frozen by current selections, and they update from server currency events. The first press of
 * play consumes or buys each selected booster. It then either starts level loading from the main
 * menu or closes the dialog in the combat scene, and reports the outcome through the close
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FatalFight;
using FatalFight.Arena;
using FatalFight.GUI;
using FatalFight.Shop;
using JetBrains.Annotations;
using QuestAndEvents;
using ZentaRia.Utility;
using UniversalLib;
using UnityEngine;

public class UIBoosterSelectionDialog : MonoBehaviour
{
    public GameObject BoosterPrefab;
    public GameObject[] BoosterContainers;
    public AbstractBoosterProfile[] BoosterProfiles;
    public GameObject BoosterUpgradePopupPrefab;
    public UIScrollView DescriptionScrollView;
    public GameObject NoMoneyPopupPrefab;
    public GameObject MainShopPrefab;

    public UILabel BuffInfoTitleLabel;
    public UI2DSprite BuffInfoTitleSprite;
    public UIGrid BuffInfoLevelGrid;
    public GameObject BuffInfoLevelPrefab;
    public GameObject BuffInfoRoot;
    public UI2DSprite CharacterIconSprite;
    public UI2DSprite CharacterEyesSprite;

    public Sprite MonkIcon;
    public Sprite MonkEye1;
    public Sprite MonkEye2;
    public Sprite GirlIcon;
    public Sprite GirlEye1;
    public Sprite GirlEye2;

    public CountingNumbers GoldLabel;
    public CountingNumbers SilverLabel;

    public static UIBoosterSelectionDialog Instance { get; private set; }

    /// <summary>
    /// Seconds the eyes stay cleared between blinks; with the defaults one blink cycle lasts 2 +
    /// 0.1 + 0.1 = 2.2 seconds.
    /// </summary>
    public float BlinkInterval = 2f;

    public float BlinkDuration1 = 0.1f;

    public float BlinkDuration2 = 0.1f;

    private LevelInfo _levelInfo;
    /// <summary>
    /// Set on the first PlayClick, so later clicks do nothing and boosters are not consumed twice.
    /// </summary>
    private bool _playClicked;
    private Action<bool> _onCloseAction;
    private int _frozenGold;
    private int _frozenSilver;

    public int RemainingGold
    {
        // Balance not yet reserved: 100 gold with 30 frozen shows 70.
        get { return InGameData.Instance.Progress.PlayerProgress.GoldAmount - FrozenGold; }
    }

    public int RemainingSilver
    {
        get { return InGameData.Instance.Progress.PlayerProgress.SilverAmount - FrozenSilver; }
    }

    public int FrozenGold
    {
        get
        {
            return _frozenGold;
        }
        // Setting a frozen amount animates the labels toward the new remaining totals instead of
        // snapping to them.
        set
        {
            _frozenGold = value;
            OnCurrencyChanged(false);
        }
    }

    public int FrozenSilver
    {
        get
        {
            return _frozenSilver;
        }
        set
        {
            _frozenSilver = value;
            OnCurrencyChanged(false);
        }
    }

    void Awake()
    {
        Instance = this;
        // Unsubscribed in OnDestroy; currency changes from the server snap the labels instantly.
        ServerController.Instance.OnIngameCurrencyChanged += OnCurrencyChangedInstant;
        OnCurrencyChanged(true);

        var actions = new[]
        {
            new ControlsAction(RewiredActions.Mouse0, "input_equip_booster"),
            new ControlsAction(RewiredActions.Back, "input_back")
        };
        ControlsHelpDisplay.ShowActions(actions);
    }

    void Start()
    {
        Analytics.LogScreen("Booster selection");

        NGUITools.SetActive(BuffInfoRoot, false);
        NGUITools.SetActive(BuffInfoLevelPrefab, false);
        // Moves the inactive level row template to its grandparent; ShowBoosterInfo clones it into
        // the grid and skips it when clearing old rows.
        BuffInfoLevelPrefab.transform.SetParent(BuffInfoLevelPrefab.transform.parent.parent);

        // Clears selections left over from an earlier opening.
        if (InGameData.Instance != null && InGameData.Instance.SelectedBoostersProfiles != null)
        {
            InGameData.Instance.SelectedBoostersProfiles.Clear();
        }

        // BoosterProfiles is indexed with the container index, so it needs at least as many
        // entries as there are containers. Containers for unopened profiles are left as they are.
        for (int i = 0; i < BoosterContainers.Length; i++)
        {
            if (!BoosterProfiles[i].IsOpened)
                continue;
            GameObject go = BoosterContainers[i];
            var obj = NGUITools.AddChild(go.transform.parent.gameObject, BoosterPrefab);
            obj.transform.localPosition = go.transform.localPosition;
            obj.transform.localScale = BoosterPrefab.transform.localScale;
            obj.GetComponent<UIBoosterSlot>().BoosterProfile = BoosterProfiles[i];
            Destroy(go);
        }
        // The template is destroyed after all slots have been cloned from it.
        NGUITools.Destroy(BoosterPrefab);
        StartCoroutine(ShowPopups());
        StartCoroutine(BlinkCoroutine());
    }

    private IEnumerator BlinkCoroutine()
    {
        // The character is read once, so a change while the dialog is open does not switch
        // sprites.
        var character = InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems.CurrentChatacter;
        CharacterIconSprite.sprite2D = character == IngameCurrencyPurchase.Purchase_Character_Girl ? GirlIcon : MonkIcon;

        while (true)
        {
            CharacterEyesSprite.sprite2D = null;
            yield return new WaitForSeconds(BlinkInterval);

            CharacterEyesSprite.sprite2D = character == IngameCurrencyPurchase.Purchase_Character_Girl ? GirlEye1 : MonkEye1;
            yield return new WaitForSeconds(BlinkDuration1);

            CharacterEyesSprite.sprite2D = character == IngameCurrencyPurchase.Purchase_Character_Girl ? GirlEye2 : MonkEye2;
            yield return new WaitForSeconds(BlinkDuration2);
        }
    }

    /// <summary>
    /// Shows one popup per profile with a new level or a new booster. It waits frame by frame until
    /// that popup object is destroyed before showing the next one, and clears the flags so each
    /// popup shows once.
    /// </summary>
    private IEnumerator ShowPopups()
    {
        foreach (AbstractBoosterProfile profile in BoosterProfiles)
        {
            if (profile.IsRecievedNewUpgradeLevel || profile.IsNewBooster)
            {
                GameObject upgradePopupObj = NGUITools.AddChild(gameObject, BoosterUpgradePopupPrefab);
                BoosterUpgradePopup upgradePopup = upgradePopupObj.GetComponent<BoosterUpgradePopup>();
                upgradePopup.Init(profile);
                upgradePopupObj.SetActive(true);
                profile.IsRecievedNewUpgradeLevel = profile.IsNewBooster = false;
                while(upgradePopupObj != null)
                {
                    yield return null;
                }
            }
        }
    }

    private void OnDestroy()
    {
        ServerController.Instance.OnIngameCurrencyChanged -= OnCurrencyChangedInstant;
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// Level and callback are stored before any PlayClick, because the map path reads
    /// _levelInfo.name.
    /// </summary>
    public void Init(LevelInfo levelInfo, Action<bool> onCloseAction = null)
    {
        _levelInfo = levelInfo;
        _onCloseAction = onCloseAction;

        if (levelInfo != null && levelInfo.IsSurvival && SurvivalController.Arena != null)
        {
            // A survival arena with a BoosterBlock modifier skips selection by pressing play at
            // once.
            if (SurvivalController.Arena.ActiveModifiers.Any(m => m.Type == EventCollectionProfile.ModifierType.BoosterBlock))
            {
                PlayClick();
            }
        }
    }

    [UsedImplicitly]
    public void CloseClick()
    {
        // Closing discards the selections and passes false to the close callback.
        if (InGameData.Instance != null && InGameData.Instance.SelectedBoostersProfiles != null)
        {
            InGameData.Instance.SelectedBoostersProfiles.Clear();
        }
        
        if (MainMenuController.Instance != null)
        {
            MainMenuController.Instance.HideDialog();
        }

        if(_onCloseAction != null)
        {
            _onCloseAction(false);
        }
    }

    [UsedImplicitly]
    public void PlayClick()
    {   
        if (_playClicked)
            return;

        _playClicked = true;
        
        // The main menu instance decides the path: a map start when it exists, otherwise the
        // combat path if Global is present. With neither, nothing happens, but the flag stays set.
        if (MainMenuController.Instance != null)
        {
            MapPlayClick();
        }
        else if (Global.Instance != null)
        {
            CombatScenePlayClick();
        }
    }

    public void ShowBoosterInfo(AbstractBoosterProfile profile)
    {
        if (profile == null)
        {
            NGUITools.SetActive(BuffInfoRoot, false);
            return;
        }

        BuffInfoTitleLabel.text = Localization.Get(profile.NameKey);
        BuffInfoTitleSprite.sprite2D = profile.Sprite;

        // Removes the rows of an earlier profile and keeps the template if it is found there.
        foreach (var lo in BuffInfoLevelGrid.transform.GetComponentsInChildren<UIBoosterLevelDescription>(true))
        {
            if (lo.gameObject != BuffInfoLevelPrefab)
            {
                NGUITools.Destroy(lo.gameObject);
            }
        }

        List<GameObject> toDeferActivate = new List<GameObject>();
        // Builds UsagesToLevelUp.Length + 1 rows, one per level, so DescriptionKeys needs that
        // many entries. The row whose number equals profile.Level is fully opaque; the others are
        // at 25% alpha.
        for (int i = 0; i <= profile.UsagesToLevelUp.Length; i++)
        {
            var go = NGUITools.AddChild(BuffInfoLevelGrid.gameObject, BuffInfoLevelPrefab);
            toDeferActivate.Add(go);
            NGUITools.SetActive(go, false);
            var desc = go.GetComponent<UIBoosterLevelDescription>();
            desc.LevelLabel.text = Localization.Get("buff_level") + " " + (i + 1);
            desc.DescriptionLabel.text = "            " + Localization.Get(profile.DescriptionKeys[i]);
            desc.RootWidget.alpha = (i + 1) == profile.Level ? 1 : 0.25f;
            for (int j = 0; j < desc.Charges.Length; j++)
            {
                // Each row shows the charge count needed to reach it from the previous level; with
                // UsagesToLevelUp {3,5}, row 1 shows none, row 2 shows 3 and row 3 shows 5.
                NGUITools.SetActive(desc.Charges[j], i != 0 &&  j < profile.UsagesToLevelUp[i - 1]);
            }
        }
        // Rows stay inactive until the grid is repositioned and the root is shown, and then they
        // are activated together. The scroll view is reset both before and after.
        DescriptionScrollView.ResetPosition();
        BuffInfoLevelGrid.Reposition();
        BuffInfoLevelGrid.repositionNow = true;
        NGUITools.SetActive(BuffInfoRoot, true);
        foreach (var obj in toDeferActivate)
        {
            NGUITools.SetActive(obj, true);
        }
        DescriptionScrollView.ResetPosition();
    }

    private void MapPlayClick()
    {
        var mainMenu = MainMenuController.Instance;

        var progress = InGameData.Instance.Progress.PlayerProgress;
        
		// Logs one analytics event for each selected skill that the main menu's skill map knows.
		foreach (var skillName in progress.SelectedSkillsModifiable)
        {
            if (mainMenu.SkillMap.ContainsKey(skillName))
            {
                string type = mainMenu.SkillMap[skillName].Buff.name;
                Analytics.LogEvent("Level start skills", _levelInfo.name, type);
            }
        }   

        // Boosters are consumed before the level name is set and loading starts.
        SelectBoosters();
        InGameData.Instance.CurrentLevelName = _levelInfo.name;

        mainMenu.HideDialog();
        mainMenu.StartLevelLoading();

        if(_onCloseAction != null)
        {
            _onCloseAction(true);
        }
    }

    private void CombatScenePlayClick()
    {
        SelectBoosters();
        NGUITools.Destroy(gameObject);
        if(_onCloseAction != null)
        {
            _onCloseAction(true);
        }
    }

    private void SelectBoosters()
    {
        if (InGameData.Instance.SelectedBoostersProfiles == null)
            return;

        foreach (var profile in InGameData.Instance.SelectedBoostersProfiles)
        {
            // With none in stock the booster is bought through the billing controller, whose
            // result is ignored; otherwise one is taken from stock. Either way it is then consumed
            // and counted for usage, quests and achievements.
            if (profile.Amount < 1)
            {
				BillingController.Instance.Purchase(profile.Purchase, (res) => { });
            }
            else
            {
                profile.Amount--;
            }

            ConsumablesController.Consume(profile.ConsumableType);

            profile.TotalUsages++;
            QuestSystem.IncProgress(QuestType.UseBooster, string.Empty);
            FatalFight.Achievement.AchievementController.Instance.OnBoosterChanged();
        }
    }

    [UsedImplicitly]
    void OnClick()
    {
        foreach (UIBoosterSlot slot in UIBoosterSlot.BoosterSlots)
        {
            slot.IsSelected = false;
        }
    }

    private void OnCurrencyChangedInstant()
    {
        OnCurrencyChanged(true);
    }

    private void OnCurrencyChanged(bool instant)
    {
        if (instant)
        {
            GoldLabel.SetInstant(RemainingGold);
            SilverLabel.SetInstant(RemainingSilver);
        }
        else
        {
            GoldLabel.Target = RemainingGold;
            SilverLabel.Target = RemainingSilver;
        }
    }

    public void ShowNoMoneyNotification(ConsumableType type)
    {
        var instance = NGUITools.AddChild(gameObject, NoMoneyPopupPrefab);
        var notification = instance.GetComponent<NoMoneyPopup>();
        // Gold shortages and every Steam build use the gold message; other silver shortages use
        // the silver one.
        notification.NoMoneyLabel.text = Localization.Get(type == ConsumableType.Gold || BuildSettings.AppVersionProfile.IsSteam ? "not_enough_gold" : "not_enough_silver");
        if (type == ConsumableType.Gold)
        {
            GoldLabel.ShowNoMoneyNotification(notification.Lifetime);
        }
        if (type == ConsumableType.Silver)
        {
            SilverLabel.ShowNoMoneyNotification(notification.Lifetime);
        }

        // The shop link is attached only on platforms with in-app purchases. It opens the shop
        // from the main menu or, in combat, through the scene GUI map, and preselects the tab for
        // the missing currency.
        if (BuildSettings.PlatformInfo.IAPSupported)
        { 
            notification.OnCompleteAction = () =>
            {
                if (MainMenuController.Instance != null)
                {
                    MainMenuController.Instance.ShowMainShop(type == ConsumableType.Gold ? ItemType.Gold : ItemType.Silver, true);
                }
                else if (Global.Instance != null)
                {
                    var currentDialog = CombatSceneGuiMap.Instance.OnGuiShowMainShop();
                    if (currentDialog != null)
                    {
                        currentDialog.StartType = type == ConsumableType.Silver
                            ? ItemType.Silver
                            : ItemType.Gold;
                    }
                }
            };
        }
    }
}
