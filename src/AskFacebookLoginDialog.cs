/*
 * Facebook login prompt; both buttons close it, and the Facebook button first starts a login
 * unless already logged in.
 */
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;

class AskFacebookLoginDialog : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Analytics.LogScreen("Ask facebook login");
    }

    [UsedImplicitly]
    public void CloseClick()
    {
        MainMenuController.Instance.HideDialog();
    }

    [UsedImplicitly]
    public void FacebookClick()
    {
        if (!SocialNetworkManager.FacebookController.IsLoggedIn)
            SocialNetworkManager.FacebookController.Login(null);
        MainMenuController.Instance.HideDialog();
    }
}
