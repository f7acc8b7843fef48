/*
 * One row of the invite dialog. It wraps the icon texture, name label, checkbox and highlight
 * sprite and exposes them to the dialog as properties. The row's GameObject is active only while
 * it both matches the search and lies inside the visible band. The highlight colour follows the
 * checkbox whether the selection changes from code or from a click, and clicks notify the owner
 * through OnSelectionChanged.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

class FriendInviteDialogFriend : MonoBehaviour
{
    public FacebookFriend FacebookFriend;
    public Action<FriendInviteDialogFriend> OnSelectionChanged;
    /// <summary>
    /// Cached in Start and read by the dialog to compare the row's position with the clip region.
    /// </summary>
    public Transform Transform;

    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField]
    private UITexture _icon;
    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField]
    private UILabel _name;
    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField]
    private UIToggle _checkbox;
    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField]
    private UISprite _highlight;
    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField]
    private Color _selectedHighlightColor;
    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField]
    private Color _deselectedHighlightColor;

    private bool _isVisible = true;
    private bool _matchesSearch = true;

    public Texture Icon
    {
        get
        {
            return _icon.mainTexture;
        }
        set
        {
            _icon.mainTexture = value;
        }
    }

    public string Name
    {
        get
        {
            return _name.text;
        }
        set
        {
            _name.text = value;
        }
    }

    public string IconUrl
    {
        get; set;
    }

    public bool IconSet
    {
        get; set;
    }

    void Start()
    {
        Transform = transform;
    }

    bool IsHighlighted
    {
        set
        {
            _highlight.color = value ? _selectedHighlightColor : _deselectedHighlightColor;
        }
    }

    public bool IsSelected
    {
        get
        {
            return _checkbox.value;
        }
        set
        {
            _checkbox.value = value;
            IsHighlighted = value;
        }
    }

    public bool MatchesSearch
    {
        get
        {
            return _matchesSearch;
        }
        set
        {
            // Setting the search match also sets the visibility flag to the same value, so a row
            // that starts matching is shown until the next visibility pass; comparing with
            // _isVisible as well makes the refresh run even when only visibility differs.
            if (_matchesSearch != value || _isVisible != value)
            {
                _matchesSearch = _isVisible = value;
                RefreshVisibility();
            }
        }
    }

    public bool IsVisible
    {
        get
        {
            return _isVisible;
        }
        set
        {
            if (_isVisible != value)
            {
                _isVisible = value;
                RefreshVisibility();
            }
        }
    }

    [UsedImplicitly]
    public void CheckboxClick()
    {
        // The checkbox already holds the new value, so only the highlight needs syncing before the
        // owner is told.
        IsHighlighted = _checkbox.value;
        OnSelectionChanged.SafeInvoke(this);
    }

    private void RefreshVisibility()
    {
        // The row is active only when both flags are true.
        gameObject.SetActive(MatchesSearch && IsVisible);
    }
}
