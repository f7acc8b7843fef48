using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;

/// <summary>
/// Dialog that logs in to Facebook, shows up to eight friend icons and, when the server reports
/// gold earned for invited friends, credits that gold on close. Start disables the invite button
/// and requests a login. On success it asks the server for awards, fills the grid and enables the
/// button. A missing controller or a failed login closes the dialog and shows a connection error
/// popup. _goldReceived decides what the invite button does and is added to the player's gold
/// whenever the dialog hides.
/// </summary>
class InvitedFriendsDialog : MonoBehaviour {
    
    [SerializeField, UsedImplicitly]
    private UIGrid _friendsGrid;
    
    [SerializeField, UsedImplicitly]
    private UILabel _descriptionLabel;
    
    [SerializeField, UsedImplicitly]
    private UILabel _buttonLabel;
    
    [SerializeField, UsedImplicitly]
    private GameObject _friendPrefab;
    
    [SerializeField, UsedImplicitly]
    private UIAtlas _goldAtlas;
    
    [SerializeField, UsedImplicitly]
    private GameObject _counter;
    
    [SerializeField, UsedImplicitly]
    private UIButton _inviteButton;

    /// <summary>
    /// Stays zero unless the award response reports gold; zero means the invite button opens the
    /// invite dialog.
    /// </summary>
    private int _goldReceived;

    private void Start() {
        
        Analytics.LogScreen("Friend invite");
        
        _inviteButton.isEnabled = false;
        
        var fb = SocialNetworkManager.FacebookController;

        if (fb == null) {
            Debug.LogError("fb == null");
            MainMenuController.Instance.HideDialog(false);
            DialogUtility.ShowPopup("unable_connect_to_facebook");
            return;
        }

        fb.Login(v => {
            // Unity reports a destroyed object as null, so late callbacks stop if the dialog was
            // already closed.
            if (this == null) {
                return;
            }

            if (fb.IsLoggedIn) {
                ServerController.Instance.FBFriendToAward(awards => {
                    if (this == null) {
                        return;
                    }

                    NGUITools.SetActive(_counter, false);

                    // Always eight slots; only slots with an icon url get a texture, loaded
                    // asynchronously, and lose their "AddSprite" placeholder.
                    for (int i = 0; i < 8; ++i) {
                        var friendObj = NGUITools.AddChild(_friendsGrid.gameObject, _friendPrefab);
                        NGUITools.SetActive(friendObj, true);

                        if (awards != null && i < awards.LastFriendIconsUrls.Length) {
                            var url = awards.LastFriendIconsUrls[i];
                            PlayerIconCache.Get(url, tex => {
                                friendObj.GetComponentInChildren<UITexture>().mainTexture = tex;
                            });
                            NGUITools.SetActive(friendObj.transform.Find("AddSprite").gameObject, false);
                        }
                    }

                    _friendsGrid.Reposition();
                    _friendsGrid.repositionNow = true;

                    // With gold received, the description shows how many friend icons came back
                    // and the button shows the gold amount.
                    if (awards != null && awards.GoldReceived != 0) {
                        _descriptionLabel.text = Localization.Get("friends_playing")
                            .Replace("{0}", awards.LastFriendIconsUrls.Length.ToString());

                        _buttonLabel.text = Localization.Get("get_gold").Replace("{0}", awards.GoldReceived.ToString());
                        _goldReceived = awards.GoldReceived;
                    }
                    
                    _inviteButton.isEnabled = true;
                });
            } else {
                MainMenuController.Instance.HideDialog(false);
                DialogUtility.ShowPopup("unable_connect_to_facebook");
            }
        });
        
        // Default texts for the invite state, with 10 substituted for {0}; the awards callback
        // writes its own texts only when gold was received.
        _descriptionLabel.text = Localization.Get("invite_friends").Replace("{0}", 10.ToString());
        _buttonLabel.text = Localization.Get("invite");
    }

    [UsedImplicitly]
    public void CloseClick() {
        Hide();
    }

    [UsedImplicitly]
    public void InviteClick() {
        if (_goldReceived == 0) {
            MainMenuController.Instance.ShowFriendInviteDialog();
        } else {
            Hide();
        }
    }

    [UsedImplicitly]
    public void FriendClick() {
        InviteClick();
    }

    /// <summary>
    /// Closing by either button credits the gold and shows the received popup with the "Gold_2"
    /// sprite, which ItemRecievedDialog shrinks in the Steam profile.
    /// </summary>
    private void Hide() {
        MainMenuController.Instance.HideDialog(false, MainMenuController.Instance.InvitedFriendsDialogPrefab);
        
        if (_goldReceived != 0) {
            InGameData.Instance.Progress.PlayerProgress.GoldAmount += _goldReceived;
            MainMenuController.Instance.ShowRecievedPopup(_goldAtlas, "Gold_2", _goldReceived);
        }
    }
}
