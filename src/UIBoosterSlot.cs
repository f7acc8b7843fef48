/*
 * Shows one booster in the booster selection dialog and lets the player select it, then switch it
 * on or off. A booster counts as active only while its profile is in the shared
 * InGameData.SelectedBoostersProfiles list, so each slot reads its state from there instead of
 * storing it. Selecting a slot deselects the others through the static BoosterSlots registry and
 * shows its info in UIBoosterSelectionDialog. Activating a booster the player has none of reserves
 * its price in the dialog's frozen gold or silver, and deactivating releases it. Refresh redraws
 * the icon, price, count and level meter after each change.
 */
using System.Collections;
using System.Collections.Generic;
using UniversalLib;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Booster selection slot item.
/// </summary>
public class UIBoosterSlot : MonoBehaviour
{
    /// <summary>
    /// Gets a value indicating whether this instance is active.
    /// </summary>
    /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
    private bool IsActive
    {
        // Worked out from the shared list on every read; nothing on the slot caches it.
        get { return InGameData.Instance.SelectedBoostersProfiles.Contains(BoosterProfile); }
    }

    /// <summary>
    /// The boosters list.
    /// </summary>
    public static List<UIBoosterSlot> BoosterSlots = new List<UIBoosterSlot>();

    /// <summary>
    /// The price container.
    /// </summary>
    public GameObject PriceContainer;

    /// <summary>
    /// The price label.
    /// </summary>
    public UILabel PriceLabel;

    /// <summary>
    /// The price icon.
    /// </summary>
    public UISprite PriceIcon;

    public GameObject CountContainer;

    /// <summary>
    /// The count label.
    /// </summary>
    public UILabel CountLabel;

    public UISprite LevelCounterBackground;

    public UISprite LevelCounterHighlight;

    public UISprite LevelCounterHighlightBlinking;

    /// <summary>
    /// The booster icon.
    /// </summary>
    public UI2DSprite BoosterIcon;

    /// <summary>
    /// The booster profile.
    /// </summary>
    public AbstractBoosterProfile BoosterProfile;

    /// <summary>
    /// The grayscale material.
    /// </summary>
    public Material GrayscaleMaterial;

    /// <summary>
    /// The normal sprite material.
    /// </summary>
    public Material NormalSpriteMaterial;

    /// <summary>
    /// The selection sprite.
    /// </summary>
    public GameObject SelectionSprite;

    public GameObject LockSprite;

    private GameObject _selectionEffect;

    /// <summary>
    /// Gets a value indicating whether this instance is selected.
    /// </summary>
    /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
    public bool IsSelected
    {
        // Selection state is the SelectionSprite's own active flag, so the sprite must be assigned
        // before any read.
        get { return SelectionSprite.activeSelf; }
        set
        {
            // Setting the current value does nothing, so Select does not re-send booster info for
            // slots that are already deselected.
            if (value == IsSelected)
            {
                return;
            }

            ResetTweeners(SelectionSprite);
            SelectionSprite.SetActive(value);
            // Select clears the other slots before it sets this one, so the dialog receives null
            // for each deselected slot first and this profile last.
            UIBoosterSelectionDialog.Instance.ShowBoosterInfo(value ? BoosterProfile : null);
            if (!value)
            {
                // Play tweens are switched off at once on deselect, but on select they are
                // switched on only one frame later by DelayedEnable.
                foreach (var tween in GetComponents<UIPlayTween>())
                {
                    tween.enabled = value;
                }
            }
            else
            {
                StartCoroutine(DelayedEnable());
            }
        }
    }

    #region MonoBehaviour methods

    /// <summary>
    /// Performs start tasks.
    /// </summary>
    private IEnumerator Start()
    {
        // The slot registers before waiting, so Select reaches it even while progress is still
        // loading.
        BoosterSlots.Add(this);
        // Refresh reads profile data such as Amount and Level, so this checks once a frame until
        // saved progress has loaded.
        while (!InGameData.Instance.ProgressLoaded)
        {
            yield return null;
        }

        Refresh();
        // Removes any activation of this profile left in the shared list; Deactivate returns at
        // once if the profile is not there.
        Deactivate();
    }

    /// <summary>
    /// Enables the play tweens on the next frame.
    /// </summary>
    /// <returns></returns>
    private IEnumerator DelayedEnable()
    {
        yield return null;
        foreach (var tween in GetComponents<UIPlayTween>())
        {
            tween.enabled = true;
        }
    }

    /// <summary>
    /// Performs OnDestroy tasks.
    /// </summary>
    private void OnDestroy()
    {
        BoosterSlots.Remove(this);
    }

    /// <summary>
    /// Called on click.
    /// </summary>
    [UsedImplicitly]
    private void OnClick()
    {
        // The first click only selects. Later clicks on an opened booster switch it on and off,
        // and a locked booster just stays selected.
        if (!IsSelected)
        {
            Select();
        }
        else if (BoosterProfile.IsOpened && !IsActive)
        {
            Activate();
        }
        else if (BoosterProfile.IsOpened && IsActive)
        {
            Deactivate();
        }
    }

    #endregion

    /// <summary>
    /// Selects booster slot.
    /// </summary>
    private void Select()
    {
        foreach (var booster in BoosterSlots)
        {
            if (booster != null)
            {
                booster.IsSelected = false;
            }
        }

        IsSelected = true;
    }

    /// <summary>
    /// Activates booster item.
    /// </summary>
    private void Activate()
    {
        if (IsActive)
        {
            return;
        }

        // An Amount of zero means the player owns none, so activation is paid for and the price is
        // checked against the money the dialog still has free. Example: a price of 50 gold with 30
        // remaining shows the no-money notice and changes nothing; with 80 remaining, FrozenGold
        // grows by 50.
        if (BoosterProfile.Amount == 0)
        {
            if ((BoosterProfile.PriceType == ConsumableType.Gold &&
                UIBoosterSelectionDialog.Instance.RemainingGold < BoosterProfile.Price) ||
                (BoosterProfile.PriceType == ConsumableType.Silver &&
                UIBoosterSelectionDialog.Instance.RemainingSilver < BoosterProfile.Price))
            {
                UIBoosterSelectionDialog.Instance.ShowNoMoneyNotification(BoosterProfile.PriceType);
                return;
            }
            
            if (BoosterProfile.PriceType == ConsumableType.Gold)
            {
                UIBoosterSelectionDialog.Instance.FrozenGold += BoosterProfile.Price;
            }

            if (BoosterProfile.PriceType == ConsumableType.Silver)
            {
                UIBoosterSelectionDialog.Instance.FrozenSilver += BoosterProfile.Price;
            }
        }

        var selectedBoosters = InGameData.Instance.SelectedBoostersProfiles;
        // The Contains check keeps the profile from being listed twice.
        if (!selectedBoosters.Contains(BoosterProfile))
        {
            selectedBoosters.Add(BoosterProfile);
        }

        Refresh();
        ResetTweeners(CountContainer);
        // Each slot spawns at most one selection effect, as a child of this slot, from the
        // profile's prefab.
        if (_selectionEffect == null)
        {
            _selectionEffect = NGUITools.AddChild(gameObject, BoosterProfile.SelectionEffectPrefab);
        }
    }

    /// <summary>
    /// Deactivates booster item.
    /// </summary>
    private void Deactivate()
    {
        if (!IsActive)
        {
            return;
        }

        // Mirrors Activate: only unowned boosters had their price frozen, so only their price is
        // released.
        if (BoosterProfile.Amount == 0)
        {
            if (BoosterProfile.PriceType == ConsumableType.Gold)
            {
                UIBoosterSelectionDialog.Instance.FrozenGold -= BoosterProfile.Price;
            }

            if (BoosterProfile.PriceType == ConsumableType.Silver)
            {
                UIBoosterSelectionDialog.Instance.FrozenSilver -= BoosterProfile.Price;
            }
        }

        var selectedBoosters = InGameData.Instance.SelectedBoostersProfiles;
        if (selectedBoosters.Contains(BoosterProfile))
        {
            selectedBoosters.Remove(BoosterProfile);
        }

        Refresh();
        ResetTweeners(CountContainer);
        if (_selectionEffect != null)
        {
            NGUITools.Destroy(_selectionEffect);
        }
    }

    /// <summary>
    /// Redraws the slot from the profile and the active state. Activate and Deactivate call it
    /// after they change the shared list, so IsActive already reflects the change here.
    /// </summary>
    private void Refresh()
    {
        BoosterIcon.sprite2D = BoosterProfile.Sprite;
        BoosterIcon.material = IsActive ? NormalSpriteMaterial : GrayscaleMaterial;
        NGUITools.SetActive(LockSprite, !BoosterProfile.IsOpened);
        // The price shows only for an opened booster that the player owns none of and has not yet
        // activated.
        PriceContainer.SetActive(BoosterProfile.IsOpened && BoosterProfile.Amount == 0 && !IsActive);
        // The gold icon is used for gold-priced boosters, and for every booster when the build
        // profile's IsSteam flag is set.
        PriceIcon.spriteName =
            BoosterProfile.PriceType == ConsumableType.Gold || BuildSettings.AppVersionProfile.IsSteam ?
                "Gold" :
                "Silver";
        PriceLabel.text = BoosterProfile.Price.ToString();
        
        // While the booster is active, one unit counts as already spent. Example: Amount 3 and
        // active shows 2. Amount 1 and active would show 0, so the count is hidden instead.
        CountContainer.SetActive(BoosterProfile.IsOpened && BoosterProfile.Amount != 0 && (BoosterProfile.Amount > 1 || !IsActive));
        CountLabel.text = (IsActive ? BoosterProfile.Amount - 1 : BoosterProfile.Amount).ToString();
        
        // Level is 1-based, and a Level equal to UsagesToLevelUp.Length + 1 is handled as the top
        // level. Below it, the meter uses that level's entry as its parts together with the
        // remaining usages. At the top it uses the last entry with 0 remaining, which gives a full
        // bar.
        if (BoosterProfile.Level != BoosterProfile.UsagesToLevelUp.Length + 1)
        {
            SetLevel(BoosterProfile.UsagesToLevelUp[BoosterProfile.Level - 1], BoosterProfile.RemainingUsagesToLevelUp);
        }
        else
        {
            SetLevel(BoosterProfile.UsagesToLevelUp[BoosterProfile.UsagesToLevelUp.Length - 1], 0);
        }
    }

    /// <summary>
    /// Builds the meter sprite names from the part count and fills the highlight by usages done.
    /// Example: parts 4 and remaining 1 give a highlight fill of 0.75. If active, the blinking
    /// layer fills one part further, to 1.0. With remaining 0 it is full, and when inactive it is
    /// empty.
    /// </summary>
    private void SetLevel(int parts, int remainingUsages)
    {
        LevelCounterBackground.spriteName = "B_" + parts;
        LevelCounterHighlight.spriteName = LevelCounterHighlightBlinking.spriteName = "L_" + parts;
        LevelCounterHighlight.fillAmount = (float)(parts - remainingUsages) / parts;
        LevelCounterHighlightBlinking.fillAmount = IsActive ?
                                                   remainingUsages == 0 ? 1 : (float)(parts - remainingUsages + 1) / parts :
                                                   0;
    }

    /// <summary>
    /// Restarts every tweener on the object and its children from the beginning and enables it so
    /// it plays again.
    /// </summary>
    private void ResetTweeners(GameObject obj)
    {
        var tweeners = obj.GetComponentsInChildren<UITweener>();
        foreach (var tweeneColor in tweeners)
        {
            tweeneColor.ResetToBeginning();
            tweeneColor.enabled = true;
        }
    }
}
