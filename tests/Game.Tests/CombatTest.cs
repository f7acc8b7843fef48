using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
	// Starts a level as the map's preloader does after the start dialog: the game boots to the map,
	// InGameData.CurrentLevelName names the level and "CombatScene" is loaded; then the player taps the
	// preloader away and the warm-up plays.
	public abstract class CombatTest : GameTest
	{
		protected static Global Global
		{
			get { return Global.Instance; }
		}

		protected static MainCharacter Hero
		{
			get { return Global.Instance.Character; }
		}

		protected void StartLevel(string levelName = "ep1_level_1", bool closePreloader = true)
		{
			GameHost.Start();
			FramesUntil(() => SceneManager.activeSceneName == "Map" && InGameData.Instance != null, 300);
			InGameData.Instance.CurrentLevelName = levelName;
			SceneManager.LoadSceneAsync("CombatScene");
			FramesUntil(() => Global.Instance != null && Global.IsScriptsPrewarmed, 300);
			if (closePreloader)
			{
				Run("tap left");
				FramesUntil(() => Global.IsBattleStarted, 600);
			}
		}

		protected static bool FramesUntil(System.Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
				{
					return true;
				}
				Frames(1);
			}
			return condition();
		}

		// The living enemies (and enemy projectiles) the hero can reach on a side.
		protected static IInteractiveObject InReach(UnitBase.Side side)
		{
			var hero = Hero;
			return Global.AllInteractiveObjects.FirstOrDefault(o => !o.IsDead && o.IsActive
				&& hero.GetOrientationTo(o) == side && hero.IsInFullHitRange(o));
		}
	}
}
