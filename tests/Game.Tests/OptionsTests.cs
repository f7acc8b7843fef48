/*
 * Changes settings in the options dialog and on the pause screen, then checks them both live and
 * after Restart. Restart imitates quitting and relaunching: prefs are written to a file in the
 * data folder, engine and static state are reset, and the file is read back. As a result, only
 * settings that were saved survive. Label and Pick read and choose UI text by object path and
 * shown text, and KarateFont exposes the font that a language switch replaces.
 */
using System.IO;
using System.Linq;
using FatalFight;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class OptionsTests : CombatTest
	{
		// Quits the program and starts it again: only what was saved is kept.
		private void Restart()
		{
			// The folder is kept in a local because the path has to be set again after the engine
			// reset.
			string folder = Application.persistentDataPath;
			// The file path is set before quitting so that Save writes into the data folder.
			PlayerPrefs.FilePath = Path.Combine(folder, "PlayerPrefs.json");
			Run("quit");
			PlayerPrefs.Save();
			// Resetting the engine and restoring static state drops everything held in memory, so
			// only the prefs file carries over, as on a real restart.
			EngineLoop.Reset();
			StaticState.Restore();
			EngineLoop.PersistentDataPath = folder;
			// The path is set again after the reset, and Load reads the file back before the
			// program starts.
			PlayerPrefs.FilePath = Path.Combine(folder, "PlayerPrefs.json");
			PlayerPrefs.Load();
			GameHost.Start();
			Run("wait 2");
		}

		private static UISlider Slider(string name)
		{
			return GameHost.FindActive(name).GetComponent<UISlider>();
		}

		private static string Label(string path)
		{
			// The first path segment is found as an active object and the rest as a child path.
			// For example, "OptionsDialog(Clone)/Title" finds OptionsDialog(Clone) and then its
			// Title child.
			return GameHost.FindActive(path.Split('/')[0]).transform.Find(path.Substring(path.IndexOf('/') + 1)).GetComponent<UILabel>().text;
		}

		// Picks an entry of an open popup list by the text it shows.
		private void Pick(string text)
		{
			// Single requires exactly one label with that text under an "Element(Clone)" parent
			// and throws on none or several. The click goes to that parent, and two frames let the
			// choice take effect.
			var entry = Object.FindObjectsOfType<UILabel>().Single(l => l.text == text && l.transform.parent.name == "Element(Clone)");
			UICamera.SimulateClick(entry.transform.parent.gameObject);
			Frames(2);
		}

		private static UIFont KarateFont
		{
			// This is the karate font's replacement, which switching to Russian sets to
			// ArialUnicode.
			get { return Resources.Load<FontProfile>("DesignData/GUI/FontProfile").KarateReferenceFont.replacement; }
		}

		[Fact]
		public void J50_OptionsChangeSoundGraphicsAndLanguageAndApplyKeepsThem()
		{
			GameHost.Start();
			Run("wait 2", "click OptionsButton", "wait 0.5");
			Assert.Equal("1080 x 1920", Label("ChooseResolution/Label"));
			Assert.Equal("English", Label("ChooseLanguage/Label"));

			Slider("EffectsVolume").value = 0.4f;
			Slider("MusicVolume").value = 0f;
			// Clicking VSync turns it off (vSyncCount 0 after Apply), and x4 sets antialiasing to
			// 4.
			Run("click VSync", "click x4", "click ChooseLanguage");
			// The language takes effect before Apply: the title is translated, the font is swapped
			// and the music volume is already 0.
			Pick("Русский");
			Assert.Equal("Русский", Label("ChooseLanguage/Label"));
			Assert.Equal("Настройки", Label("OptionsDialog(Clone)/Title"));
			Assert.Equal(Resources.Load<GameObject>("GUI/ArialUnicode").GetComponent<UIFont>(), KarateFont);
			Assert.Equal(0f, SoundController.Instance.MusicVolume);

			Run("click ApplyButton", "wait 1");
			Assert.Equal(0, QualitySettings.vSyncCount);
			Assert.Equal(4, QualitySettings.antiAliasing);
			Assert.Null(GameHost.FindActive("OptionsDialog(Clone)"));
			Assert.Equal("Играть", Label("PlayButton/Label"));

			// After the restart, an effects volume of 0.4 is kept, and a music volume of 0 has
			// become music disabled.
			Restart();
			Assert.Equal("Играть", Label("PlayButton/Label"));
			Assert.Equal("Rus", Label("LanguageButton/Label"));
			Assert.Equal(Resources.Load<GameObject>("GUI/ArialUnicode").GetComponent<UIFont>(), KarateFont);
			Assert.Equal(0.4f, SoundController.Instance.EffectsVolume);
			Assert.False(GameSettings.EnableMusic);
			Assert.Equal(0, QualitySettings.vSyncCount);
			Assert.Equal(4, QualitySettings.antiAliasing);
		}

		[Fact]
		public void CancelUndoesTheDialogsChangesAndItsLanguage_TheStartScreenLanguageIsKeptAfterARestart()
		{
			GameHost.Start();
			// The start screen's language button switches to Russian on its own, outside the
			// options dialog.
			Run("wait 2", "click LanguageButton");
			Assert.Equal("Rus", Label("LanguageButton/Label"));
			Run("click OptionsButton", "wait 0.5");
			Slider("EffectsVolume").value = 0.2f;
			Run("click x8", "click ChooseLanguage");
			Pick("English");
			Assert.Equal("Play", Label("PlayButton/Label"));

			// Cancel returns the effects volume to 1 and antialiasing to 1, and brings back the
			// Russian chosen before the dialog opened.
			Run("click CancelButton", "wait 0.5");
			Assert.Null(GameHost.FindActive("OptionsDialog(Clone)"));
			Assert.Equal(1f, SoundController.Instance.EffectsVolume);
			Assert.Equal(1, GameSettings.Antialiasing);
			Assert.Equal("Играть", Label("PlayButton/Label"));

			Restart();
			Assert.Equal("Играть", Label("PlayButton/Label"));
			Assert.Equal(1f, SoundController.Instance.EffectsVolume);
		}

		[Fact]
		public void J50_ThePauseScreenSwitchesSoundMusicAndVibrationAndSavesThem()
		{
			StartLevel("ep1_level_1");
			Run("click PauseButton", "wait 0.5");
			Assert.Equal("Sound on", Label("SoundButton/Label"));

			// Each button switches its setting off, and the sound button's sprite changes to
			// FX_OFF.
			Run("click SoundButton", "click MusicButton", "click VibrationButton");

			Assert.False(SoundController.Instance.EnableEffects);
			Assert.Equal(0f, SoundController.Instance.MusicVolume);
			Assert.False(Vibrator.Enabled);
			Assert.Equal("FX_OFF", GameHost.FindActive("SoundButton").GetComponent<UIButton>().normalSprite);
			// All three switches must still be off after a restart.
			Restart();
			Assert.False(GameSettings.EnableEffects);
			Assert.False(GameSettings.EnableMusic);
			Assert.False(Vibrator.Enabled);
		}
	}
}
