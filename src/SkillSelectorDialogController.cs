/*
 * Runs the skill selection dialog. It builds a grid of skill icons from the main menu's skill map,
 * and opened skills can be dragged from it. It shows a chosen skill's details and buy button, and
 * sells extra skill slots and skills through the billing controller. Start restores opened skills
 * from reached levels and restored purchases, then builds the grid, while a static map from skill
 * keys to level numbers is filled once and reused by the grid filter and the description. Purchase
 * callbacks update saved progress and the matching icon or slot, and OnDisable writes
 * UIDraggedSkillIcon.SelectedSkills back to progress.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using FatalFight.Shop;
using ZentaRia.Utility;
using UnityEngine;

public class SkillSelectorDialogController : MonoBehaviour
{
    public UILabel SkillNameLabel;
    public UILabel DescriptionLabel;
    public UIGrid SkillArea;
    public GameObject SkillSlotPrefab;
    public GameObject SkillIconPrefab;
    public UISkillSlot SkillSlot4;
    public UISkillSlot SkillSlot5;
    public GameObject SkillHighlightEffect;
    public GameObject SlotHighlightEffect;
    public GameObject NoMoneyPopupPrefab;

    public List<UISkillSlot> ActiveSlotList = new List<UISkillSlot>();

    /// <summary>
    /// Name key of the skill whose icon gets the highlight effect on the next grid build; cleared
    /// as soon as that icon is created.
    /// </summary>
    private string _highlightedSkillNameKey;
    private SkillTutorialDialog _tutorial;
    private MainMenuController _mainMenuController;

    #region Buy Button

    public UIButton BuySkillButton;
    public UILabel PriceText;
    /// <summary>
    /// Skill the buy button purchases; reset to null each time the button is updated and set only
    /// when a skill can be bought.
    /// </summary>
    private SkillProfile _skillToBuy;

    #endregion

    public UILabel KillCountLabel;
    public UILabel LevelIndexLabel;

    public UIWidget CountersWidget;
    public UIWidget LevelCounterWidget;
    public UIWidget BuyOnlyWidget;

    #region Properties

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points to this object, so
    /// destroying an older dialog does not clear a newer dialog's reference.
    /// </summary>
    public static SkillSelectorDialogController Instance { get; private set; }

    #endregion

    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        Analytics.LogScreen("Skill selector dialog");
        StartCoroutine(RefreshPanel());
        FatalFight.GUI.ControlsHelpDisplay.ShowActions(
            new FatalFight.GUI.ControlsAction(RewiredActions.GamepadScrollVertical, "input_scroll"),
            new FatalFight.GUI.ControlsAction(RewiredActions.Mouse0, "input_equip_skill"),
            new FatalFight.GUI.ControlsAction(RewiredActions.Back, "input_back")
        );
    }

    /// <summary>
    /// Waits three frames, then forces the parent UIPanel to invalidate, refresh and rebuild its
    /// draw calls.
    /// </summary>
    private IEnumerator RefreshPanel()
    {
        yield return null;
        yield return null;
        yield return null;

        var panel = GetComponentInParent<UIPanel>();
        panel.Invalidate(true);
        panel.Refresh();
        panel.RebuildAllDrawCalls();
        panel.SetDirty();
    }

    private void OnDisable()
    {
        // Without the menu or loaded player progress there is nothing to write to, so the stored
        // selection is left untouched.
        if (MainMenuController.Instance == null || InGameData.Instance == null || InGameData.Instance.Progress == null || InGameData.Instance.Progress.PlayerProgress == null)
            return;

        // A single empty entry aborts the whole save, keeping the previously stored selection
        // rather than writing a partial list.
        if (UIDraggedSkillIcon.SelectedSkills.Exists(s => s == null || s.Skill == null))
        {
            Debug.LogError("UIDraggedSkillIcon.SelectedSkills.Exists(s => s == null || s.Skill == null)");
            return;
        }

        var progress = InGameData.Instance.Progress.PlayerProgress;
        // Skill names are ordered by the name of the slot transform each icon sits in, using
        // string order rather than numeric order, so slot naming decides the saved order.
        progress.SelectedSkillsModifiable = UIDraggedSkillIcon.SelectedSkills
            .OrderBy(dsi => dsi.transform.parent.name)
            .Select(s => s.Skill.name)
            .ToList();
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private IEnumerator Start()
    {
        // Without a MainMenuController there is no skill map, so nothing is built.
        _mainMenuController = FindObjectOfType<MainMenuController>();
        if (_mainMenuController == null)
            yield break;

        var progress = InGameData.Instance.Progress.PlayerProgress;
        // Counts slot products bought but not yet validated, from 0 to 2; with both pending the
        // count is 2, so ExternalSkillSlots is raised to at least 2 but never lowered.
        var minSkillSlots = (BillingController.Instance.HasNonValidatedProduct(FatalFight.Shop.GemProductProfile.Product.SkillSlot) ? 1 : 0) +
                          (BillingController.Instance.HasNonValidatedProduct(FatalFight.Shop.GemProductProfile.Product.SkillSlot2) ? 1 : 0);
        progress.ExternalSkillSlots = Mathf.Max(minSkillSlots, progress.ExternalSkillSlots);

        var skills = _mainMenuController.SkillMap.Select(x => x.Value).OrderBy(s => s.OpenOrderId).ToList();
        // Opened skills are restored before the grid is built, so icons reflect skills earned from
        // reached levels and restored purchases.
        RestoreSkills(skills);

        // The coroutine runs up to its first yield here and resumes next frame, after
        // FillSkillLevels below has filled the level map it filters by.
        StartCoroutine(InitSkillSlots());
        UpdateBuyButton(null);
        FillSkillLevels();

        yield return null;
        yield return null;

        // refreshes slots
        foreach (var slot in ActiveSlotList)
            NGUITools.SetActive(slot.gameObject, false);
        yield return null;
        yield return null;
        foreach (var slot in ActiveSlotList)
            NGUITools.SetActive(slot.gameObject, true);
    }

    /// <summary>
    /// Builds the static map from skill name key to displayed level number; any existing entry
    /// means an earlier call, possibly from an earlier dialog, already filled it.
    /// </summary>
    private void FillSkillLevels()
    {
        if (_skillLevels.Any())
            return;

        var levels = FindObjectsOfType<LevelSelector>();
        // Only LevelSelector objects present in the scene count. Each skill keeps the first
        // selector listed for it, and GroupBy keeps ToDictionary free of duplicate keys. The value
        // is LevelIndex minus LevelIndex / 11 in integer division: index 23 gives 23 - 2 = 21, and
        // index 10 stays 10.
        _skillLevels = levels.Where(x => x.LevelInfo != null && x.LevelInfo.OpenedSkills.Count > 0).SelectMany(levelSelector => levelSelector.LevelInfo.OpenedSkills.Select(skill => new
        {
            skill,
            levelSelector
        })).GroupBy(x => x.skill).Select(g => g.First()).ToDictionary(x => x.skill,
                   x => x.levelSelector.LevelInfo.LevelIndex - (x.levelSelector.LevelInfo.LevelIndex / 11));
    }

    public void HighlightNewSkill(string nameKey)
    {
        _highlightedSkillNameKey = nameKey;
    }

    /// <summary>
    /// Adds the highlight effect only to extra slots that are still closed; each call adds another
    /// effect child.
    /// </summary>
    public void HighlightAditionalSkillSlots()
    {
        if (SkillSlot4 != null && SlotHighlightEffect != null && !SkillSlot4.IsOpened)
            NGUITools.AddChild(SkillSlot4.gameObject, SlotHighlightEffect);
        if (SkillSlot5 != null && SlotHighlightEffect != null && !SkillSlot5.IsOpened)
            NGUITools.AddChild(SkillSlot5.gameObject, SlotHighlightEffect);
    }

    /// <summary>
    /// The tutorial is looked up among inactive children too, so it is found while hidden; the
    /// highlight key only takes effect if it is set before the grid is built.
    /// </summary>
    public void StartTutorial(string highlightedSkillNameKey)
    {
        HighlightNewSkill(highlightedSkillNameKey);
        _tutorial = GetComponentsInChildren<SkillTutorialDialog>(true).FirstOrDefault();
        if (_tutorial != null)
            _tutorial.gameObject.SetActive(true);
    }

    public void OnCloseButonPressed()
    {
        if (_mainMenuController == null)
            return;

        _mainMenuController.HideDialog();
    }

    /// <summary>
    /// An ExternalSkillSlots value of 1 opens slot 4 only, and 2 or more opens both; these pass
    /// false as SetOpened's second argument, where a purchase passes true.
    /// </summary>
    private void OpenExternalSkillSlots()
    {
        var progress = InGameData.Instance.Progress.PlayerProgress;
        if (SkillSlot4 != null && progress.ExternalSkillSlots > 0)
            SkillSlot4.SetOpened(true, false);
        if (SkillSlot5 != null && progress.ExternalSkillSlots > 1)
            SkillSlot5.SetOpened(true, false);
    }

    private IEnumerator InitSkillSlots()
    {
        // Removes any slots already under the grid before new ones are added.
        foreach (var trOld in SkillArea.transform.Cast<Transform>())
            Destroy(trOld.gameObject);
        yield return null; // avoid destroyed object reference

        OpenExternalSkillSlots();

        var openedSkills = InGameData.Instance.Progress.PlayerProgress.OpenedSkills;
        var skills = _mainMenuController.SkillMap.Select(x => x.Value).Where(s =>
        {
            // A skill is listed if it has a level in the map, or if it is buy-only in a non-Steam
            // build; a buy-only skill with no level therefore shows outside Steam but is hidden on
            // Steam.
            var isShow = (!BuildSettings.AppVersionProfile.IsSteam && s.BuyOnly) || _skillLevels.ContainsKey(s.NameKey);
            if (!isShow)
                Debug.Log("Skill hidden: " + s.name);
            return isShow;
        }).OrderBy(s => s.OpenOrderId).ToList();

        // Rows are counted to fill whole lines: 7 skills with maxPerLine 3 give ceil(2.33) = 3
        // rows, so 9 slots with the last 2 left empty.
        var rowsCount = Mathf.CeilToInt((float)skills.Count / SkillArea.maxPerLine);
        // OnSkillPurchased searches this list for the bought skill's icon, so the list is rebuilt
        // along with the grid.
        _iuDraggedSkillIcon.Clear();
        int skillIdx = 0;
        for (int hRow = 0; hRow < rowsCount; hRow++)
        {
            for (int hColumn = 0; hColumn < SkillArea.maxPerLine; hColumn++)
            {
                var slot = NGUITools.AddChild(SkillArea.gameObject, SkillSlotPrefab);
                if (skillIdx < skills.Count)
                {
                    var skill = skills[skillIdx];

                    var skillIconGO = NGUITools.AddChild(slot, SkillIconPrefab);
                    var skillIconDraggable = skillIconGO.GetComponent<UIDraggedSkillIcon>();
                    _iuDraggedSkillIcon.Add(skillIconDraggable);
                    skillIconDraggable.SkillSprite.sprite2D = skill.IconSprite;
                    skillIconDraggable.Skill = skill;
                    // A skill counts as opened when its asset name is in the player's
                    // OpenedSkills; only opened icons can be dragged.
                    var isOppened = openedSkills != null && openedSkills.Contains(skill.name);
                    skillIconDraggable.IsDragDropEnabled = isOppened;

                    if (!isOppened)
                    {
                        skillIconDraggable.IsOpened = false;
                    }
                    else
                    {
                        // An opened skill also gets a second, non-draggable copy, drawn 3 depth
                        // units behind and hidden, which is linked as the draggable icon's
                        // BackgroundSkillIcon.
                        var skillIconNonDragableGO = NGUITools.AddChild(slot, SkillIconPrefab);
                        var skillIconNonDragable = skillIconNonDragableGO.GetComponent<UIDraggedSkillIcon>();
                        skillIconNonDragable.SkillSprite.sprite2D = skill.IconSprite;
                        skillIconNonDragable.Skill = skill;
                        skillIconNonDragable.IsDragDropEnabled = false;

                        skillIconNonDragable.SkillSprite.depth -= 3;
                        skillIconNonDragable.IsVisible = false;

                        skillIconDraggable.BackgroundSkillIcon = skillIconNonDragable;

                        skillIconDraggable.IsOpened = true;
                    }

                    // Only the first matching icon is highlighted because the key is cleared
                    // below; the tutorial is wired to drag-start on that icon, and to presses as
                    // well on Steam builds.
                    if (_highlightedSkillNameKey == skill.NameKey)
                    {
                        NGUITools.AddChild(skillIconGO, SkillHighlightEffect);
                        if (_tutorial != null)
                        {
                            _tutorial.SkillIcon = skillIconDraggable;
                            skillIconDraggable.DragStartEvent += _tutorial.OnDragSkillTap;

                            if (BuildSettings.AppVersionProfile.IsSteam)
                                skillIconDraggable.PressEvent += _tutorial.OnDragSkillTap;
                        }

                        _highlightedSkillNameKey = null;
                    }

                    ++skillIdx;
                }
            }
        }

        // Reposition lays out the new children now, and repositionNow asks the grid to lay them
        // out again on its next update.
        SkillArea.Reposition();
        SkillArea.repositionNow = true;
    }

    /// <summary>
    /// Static, so the level map outlives the dialog and is filled only once; keyed by skill name
    /// key.
    /// </summary>
    private static Dictionary<string, int> _skillLevels = new Dictionary<string, int>();
    private readonly List<UIDraggedSkillIcon> _iuDraggedSkillIcon = new List<UIDraggedSkillIcon>();

    /// <summary>
    /// isOppened is passed on to the buy button, which stays hidden for opened skills.
    /// </summary>
    public void SetDescription(SkillProfile skill, bool isOppened)
    {
        SkillNameLabel.text = Localization.Get(skill.NameKey);
        DescriptionLabel.text = Localization.Get(skill.DescriptionKey);

        if (CountersWidget != null)
        {
            NGUITools.SetActive(CountersWidget.gameObject, true);

            // In non-Steam builds, buy-only skills show the buy-only widget in place of the level
            // counter.
            bool isBuyOnly = !BuildSettings.AppVersionProfile.IsSteam && skill.BuyOnly;
            if (LevelCounterWidget != null)
                NGUITools.SetActive(LevelCounterWidget.gameObject, !isBuyOnly);
            if (BuyOnlyWidget != null)
                NGUITools.SetActive(BuyOnlyWidget.gameObject, isBuyOnly);
        }

        if (KillCountLabel != null)
            KillCountLabel.text = skill.KillCount.ToString();
        // Skills without a level entry show an empty label.
        if (LevelIndexLabel != null)
            LevelIndexLabel.text = _skillLevels.ContainsKey(skill.NameKey) ? _skillLevels[skill.NameKey].ToString() : string.Empty;

        UpdateBuyButton(skill, isOppened);
    }

    public void OpenSlot4()
    {
        OpenSlot(SkillSlot4, FatalFight.Shop.GemProductProfile.Product.SkillSlot);
    }

    /// <summary>
    /// Slot 5 cannot be bought before slot 4: when no external slot exists yet, the request is
    /// routed to slot 4.
    /// </summary>
    public void OpenSlot5()
    {
        var progress = InGameData.Instance.Progress.PlayerProgress;
        if (progress.ExternalSkillSlots < 1)
        {
            OpenSlot4();
            return;
        }

        OpenSlot(SkillSlot5, FatalFight.Shop.GemProductProfile.Product.SkillSlot2);
    }

    /// <summary>
    /// The confirmation text replaces {X} with the price, suffixed "[g]" for gems and "[s]"
    /// otherwise; the slot is counted and opened only after the purchase reports success.
    /// </summary>
    private void OpenSlot(UISkillSlot slot, UniversalLib.IngameCurrencyPurchase purchase)
    {
        DisableParticles();
        var progress = InGameData.Instance.Progress.PlayerProgress;

        var price = UniversalLib.IngamePrices.Current.Prices[purchase];
        var priceStr = price.Value + (price.Type == UniversalLib.ConsumableType.gem ? "[g]" : "[s]");

        var questionStr = Localization.Get("buy_skill_slot").Replace("{X}", priceStr);
        DialogUtility.ShowPopup(questionStr, () =>
        {
            BillingController.Instance.Purchase(purchase, res =>
            {
                // Too little currency shows the shortage popup a frame later; any other
                // non-success result returns without changes.
                if (res == BillingController.PurchaseResult.NotEnoughCurrency)
                {
                    StartCoroutine(ShowNotEnoughCurrencyDelayed(price.Type));
                    return;
                }
                if (res != BillingController.PurchaseResult.Success)
                    return;
                // A slot destroyed while the purchase was pending also leaves the slot count
                // unchanged.
                if (slot == null)
                    return;

                progress.AddExternalSkillSlot();
                slot.SetOpened(true, true);
            });
        });
    }

    /// <summary>
    /// Waits a frame before spawning the popup, then waits for its lifetime plus one frame before
    /// opening the shop on the gem or coin tab, which only happens where in-app purchases are
    /// supported.
    /// </summary>
    private IEnumerator ShowNotEnoughCurrencyDelayed(UniversalLib.ConsumableType type)
    {
        yield return null;
        var popupObj = NGUITools.AddChild(gameObject, NoMoneyPopupPrefab);
        var popup = popupObj.GetComponent<NoMoneyPopup>();
        // Gem shortages, and every shortage on Steam builds, use the not_enough_gold text; other
        // shortages use not_enough_silver.
        popup.NoMoneyLabel.text = Localization.Get(type == UniversalLib.ConsumableType.gem || BuildSettings.AppVersionProfile.IsSteam ? "not_enough_gold" : "not_enough_silver");

        yield return new WaitForSeconds(popup.Lifetime);
        yield return null;

        if (!BuildSettings.PlatformInfo.IAPSupported)
            yield break;

        MainMenuController.Instance.ShowMainShop(
            type == UniversalLib.ConsumableType.gem ? UniversalLib.ItemType.Gem : UniversalLib.ItemType.Coin);
    }

    private void DisableParticles()
    {
        if (SkillSlot4 != null)
        {
            foreach (var p in SkillSlot4.GetComponents<ParticleSystem>())
                p.gameObject.SetActive(false);
        }
        if (SkillSlot5 != null)
        {
            foreach (var p in SkillSlot5.GetComponents<ParticleSystem>())
                p.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the pending skill first. The button hides for no skill, an opened skill, a missing
    /// billing controller or a Steam build. Without a PriceText the skill is still remembered, but
    /// the button's visibility is left as it was.
    /// </summary>
    private void UpdateBuyButton(SkillProfile skillProfile, bool isOppened = false)
    {
        _skillToBuy = null;
        if (BuySkillButton == null)
            return;
        if (skillProfile == null || isOppened || BillingController.Instance == null || BuildSettings.AppVersionProfile.IsSteam)
        {
            NGUITools.SetActive(BuySkillButton.gameObject, false);
            return;
        }

        _skillToBuy = skillProfile;
        if (PriceText == null)
            return;

        NGUITools.SetActive(BuySkillButton.gameObject, true);

        var price = UniversalLib.IngamePrices.Current.Prices[skillProfile.Purchase];
        var priceStr = price.Value + (price.Type == UniversalLib.ConsumableType.gem ? "[g]" : "[s]");

        PriceText.text = Localization.Get("skill_buy_for") + " " + priceStr;
    }

    /// <summary>
    /// Needs a billing controller, an internal player profile and a remembered skill; the price is
    /// read before buying so its currency type can choose the shortage message.
    /// </summary>
    public void BuySkill()
    {
        var player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer as InternalPlayerProfile;
        if (BillingController.Instance == null || player == null || _skillToBuy == null)
            return;

        var price = UniversalLib.IngamePrices.Current.Prices[_skillToBuy.Purchase];
        BillingController.Instance.Purchase(_skillToBuy.Purchase, res =>
        {
            if (res == BillingController.PurchaseResult.NotEnoughCurrency)
            {
                StartCoroutine(ShowNotEnoughCurrencyDelayed(price.Type));
                return;
            }
            if (res != BillingController.PurchaseResult.Success)
                return;

            OnSkillPurchased(_skillToBuy);
            _skillToBuy = null;
        });
    }

    /// <summary>
    /// Unlocks and saves the skill and hides its buy button. It then enables the grid icon whose
    /// skill has the same asset name, so that icon can be dragged at once.
    /// </summary>
    private void OnSkillPurchased(SkillProfile skillProfile)
    {
        if (skillProfile == null || InGameData.Instance == null || InGameData.Instance.Progress == null)
            return;

        // add skill to opened skills
        InGameData.Instance.UnlockSkill(skillProfile.name);
        InGameData.Instance.Progress.SaveProgress();

        // update buy button
        UpdateBuyButton(skillProfile, true);

        // update skill icon
        var droppedSkillIcon = _iuDraggedSkillIcon.FirstOrDefault(x => x.Skill != null && x.Skill.name == skillProfile.name);
        if (droppedSkillIcon != null)
        {
            droppedSkillIcon.IsOpened = true;
            droppedSkillIcon.IsDragDropEnabled = true;
        }

        MainMenuController.Instance.CheckPurchasedSkills(true);
        if (MainMenuController.Instance != null)
            MainMenuController.Instance.ShowSkillRecievedPopup(skillProfile.IconSprite);
    }

    /// <summary>
    /// Works in two passes. First, skills granted by each level the player has progress for are
    /// added by asset name, skipping buy-only skills outside Steam and names already present. Then
    /// each product restored by billing goes to GameProgress.RestoreSkill, and progress is saved
    /// only if that second pass changed something.
    /// </summary>
    private void RestoreSkills(IEnumerable<SkillProfile> skills)
    {
        // restore skills acording to last oppened level
        var progress = InGameData.Instance.Progress.PlayerProgress;
        var levelInfos = Resources.LoadAll<LevelInfo>("DesignData/LevelInfos/");
        var skillProfiles = Resources.LoadAll<SkillProfile>("DesignData/Skills/");
        for (int i = 0; i < levelInfos.Length; i++)
        {
            // A level counts as reached when its LevelName is a key in the saved progress.
            if (!progress.Progress.ContainsKey(levelInfos[i].LevelName))
                continue;

            var levelInfo = levelInfos[i];
            for (int s = 0; s < skillProfiles.Length; ++s)
            {
                var skill = skillProfiles[s];
                var isShow = (BuildSettings.AppVersionProfile.IsSteam || !skill.BuyOnly);
                if (!isShow)
                    continue;

                // Levels list skills by NameKey while OpenedSkills stores asset names, so each
                // check uses its own field.
                if (levelInfo.OpenedSkills.Contains(skill.NameKey) && !progress.OpenedSkills.Contains(skill.name))
                    progress.OpenedSkills.Add(skill.name);
            }
        }

        // restore skills according to restored products
        if (BillingController.Instance == null || InGameData.Instance == null || InGameData.Instance.Progress == null)
            return;

        var restoredProducts = BillingController.Instance.RestoredProducts;
        if (restoredProducts == null || !restoredProducts.Any())
            return;

        bool anyChanged = false;
        foreach (var restoredProduct in restoredProducts)
        {
            // The |= operator evaluates RestoreSkill for every product rather than stopping at the
            // first change.
            anyChanged |= GameProgress.RestoreSkill(skills, restoredProduct);
        }

        if (anyChanged)
            InGameData.Instance.Progress.SaveProgress();
    }
}
