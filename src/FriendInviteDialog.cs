/*
 * Lists the player's friends who can be invited, have not installed the game and have no invite
 * pending, with a search filter, a select-all toggle and an invite button. CreateFriends clones a
 * row prefab into the grid for each friend and keeps the rows in _friends, which the other methods
 * read. Every frame, UpdateFriendsVisibility hides rows far outside the scroll view's clip region
 * and requests each visible row's icon once, so pictures load as the user scrolls. InviteClick
 * invites the selected rows that match the search, marks those friends as invited in the profile
 * and reports the count in a popup.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;
using UnityEngine.Serialization;

class FriendInviteDialog : MonoBehaviour
{
    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField]
    [FormerlySerializedAs("FriendsGrid")] private UIGrid _friendsGrid;
    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField]
    [FormerlySerializedAs("FriendPrefab")] private GameObject _friendPrefab;
    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField]
    [FormerlySerializedAs("SelectAllToggle")] private UIToggle _selectAllToggle;
    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField]
    [FormerlySerializedAs("scrollView")] private UIScrollView _scrollView;

    /// <summary>
    /// Starts as an empty array so handlers and Update can loop over it before CreateFriends fills
    /// it.
    /// </summary>
    private FriendInviteDialogFriend[] _friends = new FriendInviteDialogFriend[0];

    void Start()
    {
        CreateFriends();
    }

    private void CreateFriends()
    {
        var fbPlayer = FacebookNetwork.GetPlayerProfile();

        // With no profile there is nothing to list, so the dialog closes at once.
        if (fbPlayer == null)
        {
            Debug.LogError("fbPlayer == null");
            MainMenuController.Instance.HideDialog();

            return;
        }

        // Filtering first keeps the rows and the _friends indices in step, one row per listed
        // friend.
        var friends = fbPlayer.Friends.Cast<FacebookFriend>().Where(f => f.Invitable && !f.GameInstalled && !f.InviteSent).ToList();

        _friends = new FriendInviteDialogFriend[friends.Count];

        for (var i = 0; i < friends.Count; i++)
        {
            var friend = friends[i];

            var friendGo = NGUITools.AddChild(_friendsGrid.gameObject, _friendPrefab);
            var friendInviteDialogFriend = friendGo.GetComponent<FriendInviteDialogFriend>();

            friendInviteDialogFriend.IconUrl = friend.PictureUrl;
            friendInviteDialogFriend.Name = friend.Name;
            // Rows start selected, so by default the invite goes to every listed friend.
            friendInviteDialogFriend.IsSelected = true;
            friendInviteDialogFriend.FacebookFriend = friend;
            friendInviteDialogFriend.OnSelectionChanged = OnSelectionChanged;

            _friends[i] = friendInviteDialogFriend;
        }

        // The prefab is a scene child that is destroyed after cloning, so it never shows as a row.
        NGUITools.Destroy(_friendPrefab);
        _friendsGrid.Reposition();
        _friendsGrid.repositionNow = true;
    }

    private void OnSelectionChanged(FriendInviteDialogFriend friend)
    {
        // The toggle reads checked only when every row is selected, including rows hidden by the
        // search.
        _selectAllToggle.value = _friends.All(f => f.IsSelected);
    }

    void Update()
    {
        UpdateFriendsVisibility();
    }

    [UsedImplicitly]
    public void InviteClick()
    {
        var facebook = SocialNetworkManager.FacebookController;

        if (facebook == null)
        {
            Debug.LogError("facebook == null");
            MainMenuController.Instance.HideDialog();
            return;
        }

        // Selected rows hidden by the search are left out; the IDs are captured here so the
        // callback reports the same count that was sent.
        var invitingFriends = _friends.Where(f => f.IsSelected && f.MatchesSearch).Select(f => f.FacebookFriend.SocialNetworkId).ToList();
        facebook.InviteFriends(res =>
        {
            if (res)
            {
                // On success the matching friends in the current profile are flagged, so the
                // InviteSent filter leaves them out next time the dialog opens.
                var fbPlayer = FacebookNetwork.GetPlayerProfile();

                if (fbPlayer != null)
                {
                    var invitedFriends = fbPlayer.Friends.Cast<FacebookFriend>().Where(p => invitingFriends.Contains(p.SocialNetworkId));

                    foreach (var invitedFriend in invitedFriends)
                    {
                        invitedFriend.InviteSent = true;
                    }
                }
            }

            MainMenuController.Instance.HideDialog();
            MainMenuController.Instance.HideDialog();

            // The {0} placeholder in the localized text takes the number sent; inviting three
            // friends puts 3 there.
            var message = Localization.Get(res ? "invite_success" : "invite_failed").Replace("{0}", invitingFriends.Count.ToString());
            DialogUtility.ShowPopup(message);

        }, invitingFriends);
    }

    [UsedImplicitly]
    public void CloseClick()
    {
        MainMenuController.Instance.HideDialog();
    }

    [UsedImplicitly]
    public void SelectAllToggleClick()
    {
        // Only rows that match the search change, so select-all acts on the filtered list.
        var select = UIToggle.current.value;

        foreach (var friend in _friends)
        {
            if (friend.MatchesSearch)
            {
                friend.IsSelected = select;
            }
        }
    }

    [UsedImplicitly]
    public void SearchTextChanged()
    {
        var searchText = UIInput.current.value;

        foreach (var f in _friends)
        {
            // A case-insensitive substring test; an empty or null search matches everyone, and
            // "an" matches both "Dan" and "Anna".
            f.MatchesSearch = string.IsNullOrEmpty(searchText) || f.Name.ToLower().Contains(searchText.ToLower());
        }

        // The grid is repositioned so hidden rows leave no gaps, and the scroll view is reset for
        // the new list.
        _friendsGrid.Reposition();
        _friendsGrid.repositionNow = true;
        _scrollView.ResetPosition();

        UpdateFriendsVisibility();
    }

    private void UpdateFriendsVisibility()
    {
        const float margin = 100f;

        var region = _scrollView.panel.finalClipRegion;
        // The band is the clip centre y plus or minus w, widened by the 100-unit margin; for y 0
        // and w 400, rows between -500 and 500 count as visible.
        var top = region.y - region.w - margin;
        var bottom = region.y + region.w + margin;

        foreach (var friend in _friends)
        {
            var y = friend.Transform.localPosition.y;

            friend.IsVisible = y > top && y < bottom;

            // IconSet makes each row request its picture only once; the icon is cleared so nothing
            // shows until the cache callback supplies the texture.
            if (friend.IsVisible && !friend.IconSet)
            {
                friend.IconSet = true;
                friend.Icon = null;

                // Copying the loop variable binds each callback to its own row under older C#
                // foreach capture rules.
                var localFriend = friend;

                PlayerIconCache.Get(friend.IconUrl, tex => localFriend.Icon = tex);
            }
        }
    }
}
