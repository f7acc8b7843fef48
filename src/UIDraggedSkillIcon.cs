/*
 * A skill icon in the skill selector that the player equips by dragging it from the skills table
 * into an active slot or, on platforms without touch, by clicking it. All icons share the static
 * SelectedSkills list, which is re-sorted by slot name on each add, and CurrentlyDraggedSkillIcon
 * while a drag runs. DragEnd settles where an icon ended up: it goes back to its start parent when
 * dropped on the table, or into a slot, pushing out any other icon there.
 * UpdateSkillSlotActivation then marks the occupied slots active. An icon with a
 * BackgroundSkillIcon leaves that copy visible in the table while it is equipped.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine.EventSystems;

public class UIDraggedSkillIcon : MonoBehaviour
{
    [System.NonSerialized]
    public Transform SkillsTableTransform;

    public UI2DSprite SkillSprite;

    public event System.Action DragStartEvent;
    public event System.Action PressEvent;

    public static UIDraggedSkillIcon CurrentlyDraggedSkillIcon;
    public static List<UIDraggedSkillIcon> SelectedSkills = new List<UIDraggedSkillIcon>();

    public Color NormalColor = Color.white;
    public Color DraggedColor = Color.white;
    public Color DisabledColor = Color.white;
    public Color SelectedColor = Color.white;
    public float DraggedScale = 1.2f;

    public TweenColor HoverTweener;
    public UISprite HighlightSprite;

    public Material GrayscaleMaterial;
    public Material NormalSpriteMaterial;

    public UISprite LockSprite;

    [System.NonSerialized]
    public UIDraggedSkillIcon BackgroundSkillIcon;

    [UnityEngine.HideInInspector]
    public SkillProfile Skill { get; set; }

    private bool _isOpened = true;

    /// <summary>
    /// A locked icon cannot be dragged and shows grayscale with the lock sprite and DisabledColor.
    /// An opened icon uses NormalColor when draggable and SelectedColor otherwise.
    /// </summary>
    public bool IsOpened
    {
        get { return _isOpened; }
        set
        {
            _isOpened = value;
            _dragDropItem.enabled = value && _isDragDropEnabled;
            SetSpriteColor(value ? IsDragDropEnabled ? NormalColor : SelectedColor : DisabledColor);
            SkillSprite.material = value ? NormalSpriteMaterial : GrayscaleMaterial;
            NGUITools.SetActive(LockSprite.gameObject, !value);
        }
    }

    [SerializeField]
    private bool _isDragDropEnabled;

    public bool IsDragDropEnabled
    {
        get { return _isDragDropEnabled; }
        set
        {
            // Start assigns the serialized field back through this setter, which brings the
            // UIDragDropItem into line with it.
            _dragDropItem.enabled = _isDragDropEnabled = value;
            SetSpriteColor(IsOpened ? IsDragDropEnabled ? NormalColor : SelectedColor : DisabledColor);
        }
    }

    public bool IsVisible
    {
        set
        {
            NGUITools.SetActive(SkillSprite.gameObject, value);
            GetComponent<Collider>().enabled = value;
        }
    }

    /// <summary>
    /// Only one icon is highlighted at a time. The previous one, held in the static _selectedSkill,
    /// is turned off first, and even setting false makes this icon the remembered one.
    /// </summary>
    private bool IsHighlighted
    {
        set
        {
            if (_selectedSkill != null)
            {
                _selectedSkill.HighlightSprite.enabled = false;
            }
            _selectedSkill = this;
            HighlightSprite.enabled = value;
        }
    }

    private Transform _startParent;

    public UITweener[] Tweeners;

    private UIDragDropItem _dragDropItem;

    private int _startDepth;

    private GameObject _particle;

    private static UIDraggedSkillIcon _selectedSkill;

    private void Awake()
    {
        _dragDropItem = GetComponent<UIDragDropItem>();
    }

    private void Start()
    {
        _startParent = transform.parent;
        // The skills table is taken to be the grandparent. An icon whose parent is set to this
        // transform is sent home by DragEnd.
        SkillsTableTransform = transform.parent.parent;
        _startDepth = SkillSprite.depth;

        IsDragDropEnabled = _isDragDropEnabled;

        // An equipped copy shares its background's highlight: the matching entry in Tweeners is
        // swapped for the background's tweener, and its own highlight is destroyed.
        if (BackgroundSkillIcon != null)
        {
            for (int i = 0; i < Tweeners.Length; i++)
            {
                if (Tweeners[i] == HighlightSprite.GetComponent<UITweener>())
                {
                    Tweeners[i] = BackgroundSkillIcon.HighlightSprite.GetComponent<UITweener>();
                }
            }
            Destroy(HighlightSprite.gameObject);
            HighlightSprite = BackgroundSkillIcon.HighlightSprite;
        }
    }

    private void OnEnable()
    {
        // Each icon clears the shared list when enabled. Their coroutines all wait a frame, so
        // when the whole dialog is enabled at once, every clear runs before any icon adds itself
        // back.
        SelectedSkills.Clear();
        StartCoroutine(OnEnableCo());
    }

    private System.Collections.IEnumerator OnEnableCo()
    {
        yield return null;

        // Returns the icon to its place in the table before the saved selection is applied again.
        if (_startParent != null)
        {
            transform.parent = _startParent;
        }

        SelectedSkills.Remove(this);

        var characterItem =
            FatalFight.Shop.EquipItems.GetItem(InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems.CurrentChatacter);
        var charItemBuff = characterItem.Buff as BuffProfiles.CharacterItemBuffProfile;
        var charSkill = charItemBuff != null
                            ? charItemBuff.Skill
                            : null;
        // A skill granted by the current character item's buff is matched by name. For it, the
        // draggable icon is hidden, the non-draggable one stays visible, and nothing more is done.
        bool isCharSkill = charSkill != null && charSkill.name.Contains(Skill.name);
        if (isCharSkill)
        {
            IsVisible = !IsDragDropEnabled;
            yield break;
        }

        // The saved skill order maps to slot order. Example: a saved list of a then b places skill
        // b in slot index 1, as long as there are at least two active slots. DragEnd(false)
        // settles it without a tween.
        if (IsDragDropEnabled)
        {
            var selectedModifiableSkills =
                InGameData.Instance.Progress.PlayerProgress.SelectedSkillsModifiable.ToList();
            var activeSkillSlotsList = SkillSelectorDialogController.Instance.ActiveSlotList;
            if (selectedModifiableSkills.Contains(Skill.name))
            {
                int skillAt = selectedModifiableSkills.IndexOf(Skill.name);
                if (skillAt >= 0)
                {
                    if (skillAt < activeSkillSlotsList.Count)
                    {
                        transform.parent = activeSkillSlotsList[skillAt].transform;
                        DragEnd(false);
                        if (!UIDraggedSkillIcon.SelectedSkills.Contains(this))
                        {
                            UIDraggedSkillIcon.SelectedSkills.Add(this);
                            UIDraggedSkillIcon.SelectedSkills =
                                UIDraggedSkillIcon.SelectedSkills.OrderBy(dsi => dsi.transform.parent.name).ToList();
                        }
                    }
                }
            }
        }
        UpdateSkillSlotActivation();
    }

    private void OnDragStart()
    {
        if (!IsOpened)
        {
            return;
        }

        // Raised above its neighbours while dragged; DragEnd later sets it to the start depth
        // minus 3.
        SkillSprite.depth = _startDepth + 3;

        // The background copy is shown, so the table still shows the skill while it is dragged
        // out.
        if (BackgroundSkillIcon != null)
        {
            BackgroundSkillIcon.IsVisible = true;
        }

        if(IsDragDropEnabled)
        {
            CurrentlyDraggedSkillIcon = this;

            foreach (var selectorSlot in SkillSelectorDialogController.Instance.ActiveSlotList)
            {
                selectorSlot.IsHighlighted = true;
            }

            SetSpriteColor(DraggedColor);
            PlayTween();

            transform.localScale = Vector3.one * DraggedScale;

            if (DragStartEvent != null)
            {
                DragStartEvent();
            }
        }
    }

    /// <summary>
    /// Click equipping for platforms without touch. A draggable icon in a slot goes back to the
    /// table, and one in the table goes to the first opened empty slot. Clicking a non-draggable
    /// background icon sends its equipped copy back.
    /// </summary>
    private void OnClick()
    {
        if (!BuildSettings.PlatformInfo.TouchSupported && IsOpened)
        {
            var skillSlot =
                SkillSelectorDialogController.Instance.ActiveSlotList.FirstOrDefault(
                    s => s.IsOpened && s.GetComponentInChildren<UIDraggedSkillIcon>() == null);
            // An icon counts as in a slot when its parent is neither its start parent nor the
            // table.
            bool isInSlot = transform.parent != _startParent && transform.parent != SkillsTableTransform;
            if (IsDragDropEnabled)
            {
                if (isInSlot)
                {
                    transform.parent = SkillsTableTransform;
                    DragEnd(true);
                }
                else if (skillSlot != null)
                {
                    transform.parent = skillSlot.transform;
                    DragEnd(true);
                }
            }
            else
            {
                var equipped =
                    SelectedSkills.FirstOrDefault(s => s.BackgroundSkillIcon == this);
                if (equipped != null)
                {
                    equipped.transform.parent = SkillsTableTransform;
                    equipped.DragEnd(true);
                }
            }

            // The popup appears only for a table icon when no opened empty slot is left.
            if (skillSlot == null && IsDragDropEnabled && !isInSlot)
            {
                ZentaRia.Utility.DialogUtility.ShowPopup("no_free_slots");
            }
        }
        PlayTween();
    }

    private void OnDragEnd()
    {
        if (!IsOpened)
        {
            return;
        }

        if (CurrentlyDraggedSkillIcon == this)
        {
            CurrentlyDraggedSkillIcon = null;
        }

        if(IsDragDropEnabled)
        {
            DragEnd(true);
        }
    }

    private void DragEnd(bool playTween)
    {
        // Dropped on the table: the icon returns to its start parent, leaves SelectedSkills and
        // loses its particle.
        if (transform.parent == SkillsTableTransform)
        {
            transform.parent = _startParent;
            UIDraggedSkillIcon.SelectedSkills.Remove(this);
            if (_particle != null)
            {
                NGUITools.Destroy(_particle);
            }
        }
        else if (transform.parent != null && transform.parent.GetComponentsInChildren<UIDraggedSkillIcon>().Length > 1)
        {
            // A slot holds one icon. Any other icon in the drop target is sent to the table and
            // settled by its own DragEnd call.
            var allSkillIcons = transform.parent.GetComponentsInChildren<UIDraggedSkillIcon>();
            foreach (UIDraggedSkillIcon skillIcon in allSkillIcons)
            {
                if (this == skillIcon)
                {
                    continue;
                }

                skillIcon.transform.parent = SkillsTableTransform;
                skillIcon.DragEnd(playTween);
            }
        }

        // An icon that is not at its start parent counts as equipped. It is added once, the list
        // is re-sorted by slot name, and the skill's particle is spawned if the profile has one.
        if (transform.parent != _startParent)
        {
            if (!UIDraggedSkillIcon.SelectedSkills.Contains(this))
            {
                UIDraggedSkillIcon.SelectedSkills.Add(this);
                UIDraggedSkillIcon.SelectedSkills =
                    UIDraggedSkillIcon.SelectedSkills.OrderBy(dsi => dsi.transform.parent.name).ToList();
            }
            if (_particle == null && Skill.SkillSelectorParticlePrefab != null)
            {
                _particle = NGUITools.AddChild(gameObject, Skill.SkillSelectorParticlePrefab);
            }
        }

        transform.localPosition = Vector3.zero;
        SkillSprite.depth = _startDepth - 3;

        if (BackgroundSkillIcon != null)
        {
            // The table copy stays visible while the icon is in a slot and is hidden when the icon
            // returns.
            BackgroundSkillIcon.IsVisible = transform.parent != _startParent;
        }

        foreach (var skillSlot in SkillSelectorDialogController.Instance.ActiveSlotList)
        {
            skillSlot.IsHighlighted = false;
        }

        if (IsDragDropEnabled)
        {
            SetSpriteColor(NormalColor);

            if (playTween)
            {
                PlayTween();
            }

            IsHighlighted = false;

            transform.localScale = Vector3.one;
        }

        UpdateSkillSlotActivation();
    }

    private void SetSpriteColor(Color color)
    {
        SkillSprite.color = color;
    }

    /// <summary>
    /// First switches off every slot that holds no selected icon, then switches on each occupied
    /// slot if it is opened, and refreshes the widgets a frame later.
    /// </summary>
    private void UpdateSkillSlotActivation()
    {
        var allSkillSlots = SkillSelectorDialogController.Instance.GetComponentsInChildren<UISkillSlot>();
        for (int i = 0; i < allSkillSlots.Length; i++)
        {
            var skillSlot = allSkillSlots[i];
            if (UIDraggedSkillIcon.SelectedSkills.All(
            skills => skills.GetComponentInParent<UISkillSlot>() != skillSlot))
            {
                skillSlot.IsActivated = false;
            }
        }

        foreach (var draggedSkill in UIDraggedSkillIcon.SelectedSkills)
        {
            var usedSkillSlot = draggedSkill.GetComponentInParent<UISkillSlot>();
            if (usedSkillSlot != null)
            {
                usedSkillSlot.IsActivated = usedSkillSlot.IsOpened;
            }
        }

        StartCoroutine(RefreshPanel());
    }


    public void OnPress(bool pressed)
    {
        OnPress(pressed, false);
    }

    /// <summary>
    /// Hovering shows the description and highlight as a press does, but never raises PressEvent.
    /// </summary>
    private void OnHover()
    {
        OnPress(true, true);
    }

    private void OnPress(bool pressed, bool hover)
    {
        if (pressed)
        {
            IsHighlighted = true;
        }

        SkillSelectorDialogController.Instance.SetDescription(Skill, IsOpened);

        DisableParticles();

        if (PressEvent != null && pressed && !hover)
        {
            PressEvent();
        }
    }

    /// <summary>
    /// Deactivates the particle systems under every child other than the equip particle object.
    /// </summary>
    public void DisableParticles()
    {
        for (int childIndex = 0; childIndex < transform.childCount; childIndex++)
        {
            if (transform.GetChild(childIndex).gameObject != _particle)
            {
                foreach (ParticleSystem sys in transform.GetChild(childIndex).GetComponentsInChildren<ParticleSystem>())
                {
                    sys.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Each tweener restarts from the beginning and plays forward.
    /// </summary>
    private void PlayTween()
    {
        foreach (var tweener in Tweeners)
        {
            tweener.ResetToBeginning();
            tweener.Play(true);
        }
    }

    [ContextMenu("Refresh")]
    private void Refresh()
    {
        StartCoroutine(RefreshPanel());
    }

    /// <summary>
    /// Waits a frame, then tells every widget under the icon that its parent changed, so NGUI
    /// recomputes them after the icon is reparented.
    /// </summary>
    private System.Collections.IEnumerator RefreshPanel()
    {
        yield return null;
        UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in widgets)
        {
            if (widget != null)
            {
                widget.ParentHasChanged();
            }
        }
    }
}
