/*
 * Pre-match arena screen. Start lists each active event as a toggle, preselects the first and
 * stores its arena in SurvivalController.Arena, which the condition list, the skill slots and
 * SkillsClick read. On every enable, coroutines poll stamina, spawn the current character model
 * and name, and draw the skill slots, greyed or locked by the arena's skill-block modifiers. Fight
 * leads either to the stamina shop or to booster selection. Close clears the arena, and Close or
 * Escape can bring back the menu's start screen.
 */
using System;
using System.Collections;
using System.Linq;
using FatalFight;
using FatalFight.Arena;
using static FatalFight.Arena.EventCollectionProfile;
using FatalFight.GUI;
using FatalFight.Shop;
using JetBrains.Annotations;
using UnityEngine;
using System.Collections.Generic;
using ZentaRia.Utility;
using UniversalLib;

public class ArenaStartDialog : MonoBehaviour
{
    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField] private UILabel _staminaLabel;

    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField] private UILabel _extraStaminaLabel;

    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField] private UILabel _heroNameLabel;

    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField] private UIGrid _conditionsGrid;

    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField] private UIGrid _arenasGrid;

    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField] private GameObject _arenaTogglePrefab;

    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField] private GameObject _arenaConditionPrefab;

    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField] private LevelInfo _survivalLevelInfo;

    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField] private UIScrollView _conditionsScrollView;
    
    [UsedImplicitly(ImplicitUseKindFlags.Assign)] 
    [SerializeField] private UIScrollView _arenaToggleScrollView;

    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField] private Material _grayscaleMaterial, _normalMaterial;
    
    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField] private GameObject _noConditionsLabel;

    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField] private UnityEngine.GameObject[] _skillSlots;
        
    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField] private GameObject characterRootGameObject;

    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField] private CharacterRotator rotator;

    /// <summary>
    /// When true, leaving this dialog by Close or Escape shows the main menu's start screen again.
    /// </summary>
    public bool IsShoulsRestoreStartDialog;

    private EventCollectionProfile _profile;
    private GameObject character;
    /// <summary>
    /// Set by Update on an Escape press so OnDisable, which may run in a later frame, still
    /// restores the start screen.
    /// </summary>
    private bool _isResoreScreenOnDisable;

    private void Start()
    {
        Analytics.LogScreen("Arena start");
        _profile = EventCollectionProfile.Profile;
        FillArenaToggles();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            _isResoreScreenOnDisable = true;
    }

    private void OnEnable()
    {
        StartCoroutine(StaminaRefreshCoroutine());
        StartCoroutine(SkillsRefreshCoroutine());
        StartCoroutine(CharacterRefreshCoroutine());
        ControlsHelpDisplay.ShowActions(new[]
        {
            new ControlsAction(RewiredActions.Back, "input_back")
        });
    }

    private void OnDisable()
    {
        if (_isResoreScreenOnDisable || Input.GetKeyDown(KeyCode.Escape))
            RestoreStartScreen();
        // Each enable spawns a new model in CharacterRefreshCoroutine, so the model from this
        // showing is destroyed here.
        Destroy(character);
    }

    /// <summary>
    /// Re-reads stamina every 0.2 seconds so outside changes appear; the extra stamina line shows
    /// only when non-zero, with its count in place of {X}.
    /// </summary>
    private IEnumerator StaminaRefreshCoroutine()
    {
        while (true)
        {
            var progress = InGameData.Instance.Progress.PlayerProgress;
            _staminaLabel.text = progress.StaminaAmount.ToString();
            NGUITools.SetActive(_extraStaminaLabel.parent.gameObject, progress.ExtraStaminaAmount != 0);
            _extraStaminaLabel.text = Localization.Get("arena_dialog_extra_stamina").Replace("{X}",
                progress.ExtraStaminaAmount.ToString());
            yield return new WaitForSeconds(0.2f);
        }
    }

    private IEnumerator CharacterRefreshCoroutine()
    {
        yield return null;
        character = CreateCharacter();
        var item = EquipItems.GetItem(EquipItems.GetCurrentCharacter());
        _heroNameLabel.text = Localization.Get(item.NameKey);
    }

    private IEnumerator SkillsRefreshCoroutine()
    {
        // On the first showing OnEnable runs before Start; this one-frame wait lets Start set
        // SurvivalController.Arena before it is read below.
        yield return null;
        var skills = new List<SkillProfile>();
        var progress = InGameData.Instance.Progress.PlayerProgress;
        var skillNames = progress.SelectedSkillsModifiable;
        if (skillNames == null)
            yield break;
        foreach (var name in skillNames)
        {
            // Names with no SkillProfile under DesignData/Skills are skipped, shifting later
            // skills one slot down, since skills fill slots by index.
            var skill = Resources.Load<SkillProfile>("DesignData/Skills/" + name);
            if (skill == null)
                continue;
            skills.Add(skill);
        }

        var blockPassive = SurvivalController.Arena.ActiveModifiers.Any(m => m.Type == ModifierType.PassiveSkillBlock);
        var blockActive = SurvivalController.Arena.ActiveModifiers.Any(m => m.Type == ModifierType.ActiveSkillBlock);
        
        for (int i = 0; i < _skillSlots.Length; i++)
        {
            var slot = _skillSlots[i];
            var plus = slot.transform.FindChild("Plus").gameObject;
            var sprite = slot.transform.FindChild("Icon").GetComponent<UI2DSprite>();
            var locked = slot.transform.FindChild("Lock").gameObject;
            // Slots 0 to 2 are always open; slot 3 needs ExternalSkillSlots of 1 or more, slot 4
            // needs 2 or more, and later slots stay closed. With ExternalSkillSlots 1, slot 3
            // opens and slot 4 stays locked with a plus.
            var empty = i >= 3 && !(progress.ExternalSkillSlots >= 1 && i == 3 || progress.ExternalSkillSlots >= 2 && i == 4);
            // Closed slots show the lock, and so does every slot when both passive and active
            // skills are blocked.
            locked.SetActive(empty || blockActive && blockPassive);
            NGUITools.SetActive(plus, empty);

            if (skills.Count > i)
            {
                NGUITools.SetActive(sprite.gameObject, true);
                var skill = skills[i];
                sprite.sprite2D = skill.IconSprite;
                var block = skill.Buff.IsPassive ? blockPassive : blockActive;
                sprite.material = block ? _grayscaleMaterial : _normalMaterial;
                // For a filled slot this replaces the lock set above: only the block matching the
                // skill's passive or active kind counts, and that also turns its icon grayscale.
                locked.SetActive(block);
            }
            else
                NGUITools.SetActive(sprite.gameObject, false);
        }
    }

    /// <summary>
    /// Instantiates the current character's model under the character root at zero local position
    /// and unit scale; logs an error and returns null when the item has no FBX.
    /// </summary>
    private GameObject CreateCharacter()
    {
        var item = EquipItems.GetItem(EquipItems.GetCurrentCharacter());
        if (item.FBX == null)
        {
            Debug.LogError("Check item FBX " + item.name);
            return null;
        }

        var ps = GameObject.Instantiate(item.FBX);
        ps.transform.parent = characterRootGameObject.transform;
        ps.transform.localPosition = Vector3.zero;
        ps.transform.localScale = Vector3.one;
        return ps;
    }

    /// <summary>
    /// Rebuilds the condition list for the given arena and refreshes the skill slots, since the
    /// block modifiers depend on the arena.
    /// </summary>
    private void FillModifiers(EventCollectionProfile.Arena arena)
    {
        var modifiers = arena.ActiveModifiers;
        var goList = new List<GameObject>();
        
        NGUITools.SetActive(_conditionsGrid.gameObject, false);
        NGUITools.SetActive(_arenaConditionPrefab, false);
        
        // Passing true includes inactive entries, so every row from a previously selected arena is
        // removed; only the template is kept.
        foreach (var toggle in _conditionsGrid.transform.GetComponentsInChildren<ArenaCondition>(true))
        {
            if (toggle.gameObject != _arenaConditionPrefab)
                NGUITools.Destroy(toggle.gameObject);

        }
        
        foreach (var modifier in modifiers)
        {
            var newItem = NGUITools.AddChild(_conditionsGrid.gameObject, _arenaConditionPrefab);
            goList.Add(newItem);
            var modifierObject = newItem.GetComponent<ArenaCondition>();
            
            modifierObject.DescriptionLabel.text = modifier.Description;
            modifierObject.IconSprite.spriteName = modifier.SpriteName;
            modifierObject.DescriptionLabel.color = modifier.Color;
        }
        
        NGUITools.SetActive(_conditionsGrid.gameObject, true);
        NGUITools.SetActive(_arenaConditionPrefab, false);
        
        foreach (var go in goList)
        {
            NGUITools.SetActive(go, true);
        }
        
        _conditionsGrid.Reposition();
        _conditionsGrid.repositionNow = true;
        _conditionsScrollView.enabled = true;
        _conditionsScrollView.ResetPosition();
        // Scrolling stays enabled only with five or more conditions.
        StartCoroutine(ResetScrollView(_conditionsScrollView, modifiers.Count() >= 5));
        
        // The slots coroutine waits a frame, so when a toggle change calls this before assigning
        // SurvivalController.Arena, the slots still read the newly chosen arena.
        StartCoroutine(SkillsRefreshCoroutine());

        NGUITools.SetActive(_noConditionsLabel, modifiers.Count() == 0);
    }

    /// <summary>
    /// Adds one toggle per active event. The first is switched on, and its arena becomes
    /// SurvivalController.Arena with its conditions shown. The template is then destroyed, and
    /// scrolling stays enabled only with four or more arenas.
    /// </summary>
    private void FillArenaToggles()
    {
        var arenas = _profile.Events.Where(ev => ev.IsActive).ToList();
        
        for (int i = 0; i < arenas.Count; i++)
        {
            var arena = arenas[i];
            var newItem = NGUITools.AddChild(_arenasGrid.gameObject, _arenaTogglePrefab);
            newItem.transform.localScale = _arenaTogglePrefab.transform.localScale;
            var toggle = newItem.GetComponent<ArenaButton>();

            toggle.Arena = arena.ActiveArena;
            toggle.NameLabel.text = Localization.Get(arena.NameKey);
            toggle.IconSprite.spriteName = arena.IconSpriteName;

            if (i == 0)
            {
                SurvivalController.Arena = arena.ActiveArena;
                FillModifiers(arena.ActiveArena);
                toggle.Toggle.value = true;
            }
        }

        _arenasGrid.Reposition();
        _arenasGrid.repositionNow = true;
        NGUITools.Destroy(_arenaTogglePrefab);
        StartCoroutine(ResetScrollView(_arenaToggleScrollView, arenas.Count >= 4));
    }

    private IEnumerator ResetScrollView(UIScrollView scroll, bool enabled)
    {
        scroll.enabled = true;
        yield return null;
        scroll.ResetPosition();
        scroll.enabled = enabled;
    }

    private void RestoreStartScreen()
    {
        if (IsShoulsRestoreStartDialog)
            MainMenuController.Instance.ShowStartScreen();
    }

    [UsedImplicitly]
    public void SelectedArenaChangedToggle()
    {
        // The callback also runs for the toggle being switched off; only the one switched on is
        // handled.
        if (!UIToggle.current.value)
            return;
        
        var button = UIToggle.current.GetComponent<ArenaButton>();
        FillModifiers(button.Arena);
        SurvivalController.Arena = button.Arena;
    }

    [UsedImplicitly]
    public void SkillsClick()
    {
        bool blockP = SurvivalController.Arena.ActiveModifiers.Any(m => m.Type == ModifierType.PassiveSkillBlock);
        bool blockA = SurvivalController.Arena.ActiveModifiers.Any(m => m.Type == ModifierType.ActiveSkillBlock);
        // With both passive and active skills blocked, the selector is not opened.
        if (blockA && blockP)
            return;
        
        MainMenuController.Instance.ShowSkillSelector();
    }

    [UsedImplicitly]
    public void FightClick()
    {
        // Without a StaminaController, or with regular plus extra stamina at zero, the shop opens
        // on stamina instead of starting the fight.
        if (StaminaController.Instance == null || StaminaController.Instance.StaminaAmount + StaminaController.Instance.ExtraStaminaAmount == 0)
        {
            MainMenuController.Instance.ShowMainShop(ItemType.Stamina, true);
            return;
        }

        MainMenuController.Instance.HideDialog();
        var p = MainMenuController.Instance.ShowBoosterSelector();
        var bs = p.GetComponent<UIBoosterSelectionDialog>();
        bs.Init(_survivalLevelInfo, null);
    }

    [UsedImplicitly]
    public void CustomizationClick()
    {
        MainMenuController.Instance.ShowCustomizeShop();
    }

    [UsedImplicitly]
    public void CloseClick()
    {
        SurvivalController.Arena = null;
        MainMenuController.Instance.HideDialog();
        RestoreStartScreen();
    }
    
    [UsedImplicitly]
    public void LeaderboardClick()
    {
        MainMenuController.Instance.ShowArenaLeaderboardDialog();
    }
}
