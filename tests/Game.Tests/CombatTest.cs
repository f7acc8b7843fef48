using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
	// Starts a level as the map's preloader does after the start dialog: the game boots to the map,
	// InGameData.CurrentLevelName names the level and "CombatScene" is loaded; the player then taps the
	// combat preloader away and the warm-up plays. Helpers play as a player: a tap on a side when an
	// enemy is in reach there.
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

		protected static int Score
		{
			get { return Hero.CurrentScoring.Score; }
		}

		protected static int Multiplier
		{
			get { return Hero.CurrentScoring.ScoreMultiplier; }
		}

		protected static IEnumerable<Enemy> Enemies
		{
			get { return Global.AllInteractiveObjects.OfType<Enemy>().Where(e => !e.IsDead); }
		}

		// onMap runs on the map before the level loads (as the start dialog's choices would).
		protected void StartLevel(string levelName = "ep1_level_1", Action onMap = null)
		{
			GameHost.Start();
			FramesUntil(() => SceneManager.activeSceneName == "Map" && InGameData.Instance != null, 300);
			if (onMap != null)
			{
				onMap();
			}
			InGameData.Instance.CurrentLevelName = levelName;
			SceneManager.LoadSceneAsync("CombatScene");
			FramesUntil(() => Global.Instance != null && Global.IsScriptsPrewarmed, 300);
			Run("tap left");
			FramesUntil(() => Global.IsBattleStarted, 600);
		}

		protected static bool FramesUntil(Func<bool> condition, int maxFrames)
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

		// The nearest living enemy or enemy projectile the hero can reach on that side, or null.
		protected static IInteractiveObject InReach(UnitBase.Side side)
		{
			var hero = Hero;
			return Global.AllInteractiveObjects
				.Where(o => !o.IsDead && o.IsActive && hero.GetOrientationTo(o) == side && hero.IsInFullHitRange(o))
				.OrderBy(o => Mathf.Abs(o.Pos.x - hero.Pos.x))
				.FirstOrDefault();
		}

		protected static string Tap(UnitBase.Side side)
		{
			return side == UnitBase.Side.Left ? "tap left" : "tap right";
		}

		// Plays until the condition holds: each frame, a side with something in reach gets a tap.
		protected void PlayUntil(Func<bool> condition, int maxFrames = 3000, Action eachFrame = null)
		{
			for (int i = 0; i < maxFrames && !condition(); i++)
			{
				if (eachFrame != null)
				{
					eachFrame();
				}
				var side = new[] { UnitBase.Side.Left, UnitBase.Side.Right }.FirstOrDefault(s => InReach(s) != null);
				if (InReach(side) != null && !Hero.IsMissed)
				{
					Run(Tap(side));
				}
				else
				{
					Frames(1);
				}
			}
		}
	}
}
