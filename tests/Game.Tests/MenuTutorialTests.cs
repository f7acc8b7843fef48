using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class MenuTutorialTests : MenuTest
	{
		// Starts the level from its start dialog and, as the combat scene does on a win, stores its
		// score and the skills it opens, then goes back to the map.
		private void PlayAndWin(string level, int score, params string[] openedSkills)
		{
			Run("click " + level, "wait 0.5", "click PlayButton", "wait 0.5", "click PlayButton", "wait 0.5");
			Assert.Equal("CombatScene", SceneManager.activeSceneName);
			InGameData.Instance.SetCurrentLevelProgress(score);
			foreach (var skill in openedSkills)
			{
				InGameData.Instance.UnlockSkill(skill);
			}
			SceneManager.LoadScene("Map");
			Run("wait 1");
		}

		[Fact]
		public void J53_SkillTutorialShowsOnceWhenItsLevelIsReached()
		{
			SaveReturningPlayer(("ep1_level_1", 250));
			OpenMap();

			PlayAndWin("ep1_level_2", 250, "heavenly_swords");

			Assert.Equal(MainMenuController.MainMenuState.Skills, Menu.MenuState);
			var highlighted = Object.FindObjectsOfType<UIDraggedSkillIcon>()
				.Where(icon => icon.transform.Cast<Transform>().Any(child => child.name == "NewSkillHighlight(Clone)"))
				.Select(icon => icon.Skill.name);
			Assert.Equal(new[] { "heavenly_swords" }, highlighted);

			Run("click CloseButton", "wait 0.5");
			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);

			PlayAndWin("ep1_level_2", 300);
			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);
			Assert.Null(Object.FindObjectOfType<SkillSelectorDialogController>());
		}

		[Fact]
		public void J53_AfterTheTutorialLevelTheMapExplainsItself()
		{
			GameHost.Start();
			Run("wait 2", "click PlayButton", "wait 0.5");
			Assert.Equal("CombatScene", SceneManager.activeSceneName);
			Run("wait 1", "tap left");
			GameTuturialController.IsTutorialComplete = true;
			InGameData.Instance.SetCurrentLevelProgress(0);

			SceneManager.LoadScene("Map");
			Run("wait 0.5");
			Assert.Equal(MainMenuController.MainMenuState.CampaignMap, Menu.MenuState);
			Assert.Equal("teach_this_is_map_1", Object.FindObjectOfType<TutorialGuiNote>().Note.text);

			Run("wait 2");
			Assert.Equal("teach_this_is_map_2", Object.FindObjectOfType<TutorialGuiNote>().Note.text);
			Run("wait 2.5");
			Assert.Null(Object.FindObjectOfType<TutorialGuiNote>());
		}
	}
}
