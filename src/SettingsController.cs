/*
 * A settings panel for sound, music and vibration toggles. Start feeds the stored settings into
 * each Set method. Each one updates the button sprite and localisation key when those widgets are
 * assigned, then pushes the value to the sound controller or Vibrator; sound and music also save
 * settings. Start hides the restore-products row, hides the vibration row where unsupported, and
 * re-lays out the grid. The settings icon is disabled on click and re-enabled when its animation
 * ends.
 */
using FatalFight;
using JetBrains.Annotations;
using UnityEngine;
using Rewired;

public class SettingsController : MonoBehaviour
{
    public UILocalize SoundLabel;
    public UILocalize MusicLabel;
    public UILocalize VibrationLabel;

    public UIButton SoundButton;
    public UIButton MusicButton;
    public UIButton VibrationButton;

	public UIWidget VibrationWidget;
	public UIWidget RestoreProductsWidget;

	public UIGrid SettingsGrid;

	public UIButton SettingsIcon;

    /// <summary>
    /// These are sprite names swapped into each button's normal sprite.
    /// </summary>
    private const string _soundOn = "FX_ON";
    private const string _soundOff = "FX_OFF";

    private const string _musicOn = "Music_ON";
    private const string _musicOff = "Music_Off";

    private const string _vibrationOn = "Vibration_ON";
    private const string _vibrationOff = "Vibration_OFF";

    void Start()
    {
        SetSound(GameSettings.EnableEffects);
        SetMusic(GameSettings.EnableMusic);
        // Because SetVibration vibrates on enabling, the panel buzzes once at start when vibration
        // is on.
        SetVibration(Vibrator.Enabled);

	    if (RestoreProductsWidget != null)
	    {
	        NGUITools.SetActive(RestoreProductsWidget.gameObject, false);
        }

		if(!BuildSettings.PlatformInfo.VibrationSupported && VibrationWidget != null)
		{
			NGUITools.SetActive(VibrationWidget.gameObject, false);
		}

	    if (SettingsGrid != null)
	    {
		    // Repositioning after the rows are hidden closes the gaps they leave.
		    SettingsGrid.Reposition();
	    }

    }

    public void SoundSwitch()
    {
        SetSound(!GameSettings.EnableEffects);

	    if (SoundController.Instance != null)
	    {
		    // Plays a punch sound as feedback after the toggle.
		    SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Atack, (int)SoundControllerProfile.AtackSounds.Punch);
	    }
    }

    public void MusicSwitch()
    {
        SetMusic(!GameSettings.EnableMusic);
    }

    public void VibrationSwitch()
    {
        SetVibration(!Vibrator.Enabled);
    }

    private void SetVibration(bool on)
    {
        if(VibrationButton != null)
        VibrationButton.normalSprite = on ? _vibrationOn : _vibrationOff;
        if(VibrationLabel != null)
        VibrationLabel.key = on ? "vibration_on" : "vibration_off";
		Vibrator.Enabled = on;
        // Turning vibration on gives a test vibration.
        if(on)
            Vibrator.Vibrate();
    }

    private void SetSound(bool on)
    {
        if(SoundButton != null)
        SoundButton.normalSprite = on ? _soundOn : _soundOff;
        if(SoundLabel != null)
        SoundLabel.key = on ? "sound_on" : "sound_off";
		SoundController.Instance.EnableEffects = on;
        // Settings are persisted after every change, including the initial calls from Start.
        GameSettings.Save();
    }

    private void SetMusic(bool on)
    {
        if(MusicButton != null)
        MusicButton.normalSprite = on ? _musicOn : _musicOff;
        if(MusicLabel != null)
        MusicLabel.key = on ? "music_on" : "music_off";
        SoundController.Instance.EnableMusic = on;
        GameSettings.Save();
    }

    public void RestoreProducts()
    {
	    // Without loaded game data, nothing is restored.
	    if (InGameData.Instance == null || InGameData.Instance.Progress == null)
	    {
		    return;
	    }
        InGameData.Instance.Progress.RestoreProducts(null);
    }

	public void OnSettingsClicked()
	{
		SettingsIcon.isEnabled = false;
	}

	public void OnAnimationFinished()
	{
		SettingsIcon.isEnabled = true;
	}
}
