/*
 * Shows the pause screen, logs it on enable, and exposes auto-play controls only in builds whose
 * server type is not production. One control toggles AutoController and the other cycles its hit
 * delay. The button sprite and delay label mirror AutoController's static state.
 */
using ZentaRia.Utility;
using UnityEngine;

public class PauseScreen : MonoBehaviour
{
	public UIWidget VibrationButton;
	public UIButton AutoPlayButton;
	public UILabel DelayLabel;
	public UIButton DelayButton;

	private void Start()
	{
		AutoPlayButton.normalSprite = AutoController.IsEnabled ? "Green_Btn" : "BtnRed_normal";
		DelayLabel.text = AutoController.HitDelay.ToString("0.##") + " sec delay";
		// Any server type other than Production counts as a dev build here.
		var isDevBuild = BuildSettings.AppVersionProfile.Profile.ServerType != ServerController.ServerType.Production;
		NGUITools.SetActive(AutoPlayButton.gameObject, isDevBuild);
		NGUITools.SetActive(DelayButton.gameObject, isDevBuild);
	}

	private void OnEnable()
	{
		Analytics.LogScreen("Pause screen");
	}

	public void AutoPlayClick()
	{
		var enable = true;
		// XOR with true flips the flag on every click.
		AutoController.IsEnabled ^= enable;
		AutoPlayButton.normalSprite = AutoController.IsEnabled ? "Green_Btn" : "BtnRed_normal";
	}

	/// <summary>
	/// Steps the delay through 0.01, 0.04, 0.1, 0.2, 0.3, 0.5, 0.7 and 0.9 seconds; 0.9, or any
	/// value not on this list, wraps back to 0.01.
	/// </summary>
	public void DelayClick()
	{
		if (AutoController.HitDelay == 0.01f)
		{
			AutoController.HitDelay = 0.04f;
		}
		else if (AutoController.HitDelay == 0.04f)
		{
			AutoController.HitDelay = 0.1f;
		}
		else if (AutoController.HitDelay == 0.1f)
		{
			AutoController.HitDelay = 0.2f;
		}
		else if (AutoController.HitDelay == 0.2f)
		{
			AutoController.HitDelay = 0.3f;
		}
		else if (AutoController.HitDelay == 0.3f)
		{
			AutoController.HitDelay = 0.5f;
		}
		else if (AutoController.HitDelay == 0.5f)
		{
			AutoController.HitDelay = 0.7f;
		}
		else if (AutoController.HitDelay == 0.7f)
		{
			AutoController.HitDelay = 0.9f;
		}
		else
		{
			AutoController.HitDelay = 0.01f;
		}
		// The 0.## format drops trailing zeros, so 0.1 shows as "0.1" and 0.04 as "0.04".
		DelayLabel.text = AutoController.HitDelay.ToString("0.##") + " sec delay";
	}

}
