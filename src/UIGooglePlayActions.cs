/*
 * Button handlers that open the platform social controller's leaderboard and achievement screens,
 * log out of Google Play, and toggle the sprite of a show/hide button.
 */
using UnityEngine;


public class UIGooglePlayActions : MonoBehaviour
{
	public string ActivatedSpriteName;

	public UISprite HideShowButtonSprite;
	private string _normalSpriteName;

	private void Start()
	{
		// OpenCloseClick swaps between this saved name and ActivatedSpriteName, so Start must run
		// before the first click.
		_normalSpriteName = HideShowButtonSprite.spriteName;
	}

	public void HighScoresClick()
	{
        ISocialNetwork controller = SocialNetworkManager.PlatformSocialController;
        // Nothing is shown when no platform controller is available.
        if (controller != null)
        {
            controller.ShowLeaderBoardUI();
        }
	}

	public void AchievementsClick()
	{
        ISocialNetwork controller = SocialNetworkManager.PlatformSocialController;
        if (controller != null)
        {
            controller.ShowAchievementsUI();
        }
	}

	public void OpenCloseClick()
	{
        HideShowButtonSprite.spriteName = HideShowButtonSprite.spriteName == ActivatedSpriteName ? _normalSpriteName : ActivatedSpriteName;
	}

	public void LogoutClick()
	{
		SocialNetworkManager.GooglePlayController.Logout(res => {});
	}
}
