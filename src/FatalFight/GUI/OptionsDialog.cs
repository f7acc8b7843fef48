/*
 * Loads the current sound, fullscreen, vsync and antialiasing settings into the dialog's controls
 * and writes each control change straight into GameSettings. On close, the dialog either applies
 * those settings or discards them. If the dialog is disabled while _closing is false, OnDisable
 * discards the pending settings. Applying can also reload the Map scene through a second callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UniversalLib;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FatalFight.GUI
{
	class OptionsDialog : MonoBehaviour
	{
		[SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)] private UISlider _effectsVolumeSlider;
		[SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)] private UISlider _musicVolumeSlider;
		[SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)] private UIToggle _fullscreenToggle;
		[SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)] private UIToggle _vsyncToggle;
		[SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)] private UIToggle[] _antialiasingToggles;
		private string _startLanguage;
		/// <summary>
		/// Maps each antialiasing toggle to 1 shifted left by its index, so toggles 0, 1, 2 and 3
		/// map to 1, 2, 4 and 8.
		/// </summary>
		private Dictionary<UIToggle, int> _toggleToAntialiasingDict;
		/// <summary>
		/// True while an apply is pending or after Close, which tells OnDisable not to discard
		/// settings.
		/// </summary>
		private bool _closing;
		private bool _reloadingUI;

		private IEnumerator Start()
		{
			_startLanguage = Localization.language;

			_effectsVolumeSlider.value = GameSettings.EffectsVolume;
			_musicVolumeSlider.value = GameSettings.MusicVolume;
			// so user could choose the same settings he has in editor and would have fullscreen after dialog reopening
			_fullscreenToggle.value = GameSettings.Fullscreen = Screen.fullScreen;
			_vsyncToggle.value = GameSettings.VSync;

			_toggleToAntialiasingDict = _antialiasingToggles.Select((t, i) => new {t, i}).ToDictionary(x => x.t, x => 1 << x.i);
			// Saves straight away so the fullscreen value just copied from the screen is
			// persisted.
			GameSettings.Save();

			// Waits one frame before checking the toggle whose mapped value equals the stored
			// antialiasing value; First throws if no toggle matches.
			yield return null;

			_toggleToAntialiasingDict.First(kv => kv.Value == GameSettings.Antialiasing).Key.value = true;
		}

		private void OnDisable()
		{
			if (!_closing)
			{
				GameSettings.DiscardSettings();
			}
		}

		[UsedImplicitly]
		public void EffectsVolumeChange()
		{
			// A slider at zero, within float tolerance, turns effects off entirely; any other
			// position turns them on before the volume is applied.
			GameSettings.EnableEffects = !Mathf.Approximately(_effectsVolumeSlider.value, 0);
			GameSettings.EffectsVolume = _effectsVolumeSlider.value;
			GameSettings.ApplySound();
		}

		[UsedImplicitly]
		public void MusicVolumeChange()
		{
			GameSettings.EnableMusic = !Mathf.Approximately(_musicVolumeSlider.value, 0);
			GameSettings.MusicVolume = _musicVolumeSlider.value;
			GameSettings.ApplySound();
		}

		[UsedImplicitly]
		public void FullscreenToggle()
		{
			GameSettings.Fullscreen = UIToggle.current.value;
		}

		[UsedImplicitly]
		public void VSyncToggle()
		{
			GameSettings.VSync = UIToggle.current.value;
		}

		[UsedImplicitly]
		public void AntialiasingToggle()
		{
			// Only the toggle being switched on writes a value, so switching another toggle off
			// does not overwrite the choice.
			if (UIToggle.current.value)
			{
				GameSettings.Antialiasing = _toggleToAntialiasingDict[UIToggle.current];
			}
		}

		[UsedImplicitly]
		public void ApplyClick()
		{
			_closing = true;
			// When ok is false, the dialog stays open and _closing is cleared again; the second
			// callback marks the next main menu as a first run and reloads the Map scene.
			GameSettings.ApplySettings(false, true, ok =>
			{
				_closing = false;

				if (ok)
				{
					Close();
				}
			}, () =>
			{
				MainMenuController.FirstRun = true;
				SceneManager.LoadScene("Map");
			});
		}

		[UsedImplicitly]
		public void CancelClick()
		{
			GameSettings.DiscardSettings();
			// Cancel also restores the language that was active when the dialog opened.
			InGameData.ChangeLanguage(_startLanguage);
			Close();
		}

		[UsedImplicitly]
		public void KeyboardConfigClick()
		{
			MainMenuController.Instance.ShowInputMappingDialog(true);
		}

		[UsedImplicitly]
		public void GamepadConfigClick()
		{
			MainMenuController.Instance.ShowInputMappingDialog(false);
		}

		private void Close()
		{
			MainMenuController.Instance.HideDialog(false, null, gameObject);
			_closing = true;
		}
	}
}
