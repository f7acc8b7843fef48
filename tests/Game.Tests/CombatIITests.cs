/*
 * Plays the second episode's levels and checks weapons, projectiles, sub-boss hint columns,
 * combos, skills, finishing moves, time warps and the camera. CombatIITest narrows CombatTest's
 * PlayUntil: TapUntil taps only when CanTap holds and an optional filter accepts the target.
 * FightBoss picks its side from the nearest hint in BossGUI. Each test boots its own level through
 * StartLevel, sometimes setting selected skills on the map first. It then advances with
 * frame-bounded waits and asserts the state they reach.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Levels ep2_level_1..6 as a player plays them: taps land one at a time, each once the hero is
	// free again, since a tap during a hit starts that hit over.
	public abstract class CombatIITest : CombatTest
	{
		protected static bool CanTap
		{
			// A tap is held back while the hero is in a miss or still in an attack, since either
			// would waste or restart the hit.
			get { return !Hero.IsMissed && Hero.CurrentState != Unit.UnitState.Attack; }
		}

		// Plays until the condition holds, tapping a side with something in reach that the filter
		// accepts.
		protected void TapUntil(Func<bool> condition, int maxFrames = 3000, Func<IInteractiveObject, bool> accept = null)
		{
			// Each pass advances time either through the tap's Run or one frame, so maxFrames
			// bounds passes rather than exact frames.
			for (int i = 0; i < maxFrames && !condition(); i++)
			{
				// Left wins when both sides qualify. When neither does, FirstOrDefault yields the
				// enum's default value, so the next lines test the target again instead of
				// trusting the side.
				var side = new[] { UnitBase.Side.Left, UnitBase.Side.Right }.FirstOrDefault(s => InReach(s) != null && (accept == null || accept(InReach(s))));
				var target = InReach(side);
				if (target != null && (accept == null || accept(target)) && CanTap)
				{
					Run(Tap(side));
				}
				else
				{
					Frames(1);
				}
			}
		}


		// Fights the current boss out: each tap on the side its nearest hint shows, once the boss
		// stands there.
		protected void FightBoss()
		{
			// The boss is read once; the loop stops when Global.CurrentBoss turns null or after
			// 900 passes.
			var boss = Global.CurrentBoss;
			for (int i = 0; i < 900 && Global.CurrentBoss != null; i++)
			{
				// The nearest hint's horizontal sign names the side, with negative x meaning left,
				// as the J12 sign check shows.
				var side = BossGUI.Instance.BossHitHintTransforms.First().localPosition.x < 0f ? UnitBase.Side.Left : UnitBase.Side.Right;
				// Waits while the boss is flipping or doesn't stand on the hinted side of the
				// hero, since a tap then would not land on it.
				if (CanTap && boss.CurrentState != Unit.UnitState.Flip && Hero.GetOrientationTo(boss) == side)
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

	public class CombatIITests : CombatIITest
	{
		private static Projectile EnemyProjectile
		{
			// The first living projectile thrown by the enemy team, or null when none is in play.
			get { return Global.AllInteractiveObjects.OfType<Projectile>().FirstOrDefault(p => !p.IsDead && p.Team == Unit.Team.Enemy); }
		}

		[Fact]
		public void J11_ALyingWeaponIsTakenByATapAndHitsUntilItsTimeRunsOut_AThrownKnifeIsCaughtAndThrownBack_AProjectileLeftAloneHurts()
		{
			StartLevel("ep2_level_1");
			FramesUntil(() => InReach(UnitBase.Side.Right) != null, 600);
			var armed = (Enemy)InReach(UnitBase.Side.Right);
			Assert.Equal("Katana", armed.CurrentWeapon.Profile.name);
			Run("tap right");
			// The katana carrier falls to the first tap, leaving its weapon lying to the right.
			Assert.True(armed.IsDead);

			FramesUntil(() => InReach(UnitBase.Side.Right) is Weapon, 120);
			var katana = (Weapon)InReach(UnitBase.Side.Right);
			Assert.Null(Hero.CurrentWeapon);
			// Twenty frames pass before the pickup tap, after the weapon is first in reach.
			Frames(20);
			Run("tap right");
			Assert.Same(katana, Hero.CurrentWeapon);
			Assert.Equal(5f, katana.StartUsingTime);
			// A held weapon leaves AllInteractiveObjects and starts with 5 seconds of use.
			Assert.DoesNotContain(katana, Global.AllInteractiveObjects);

			// Records the spawned-enemy count before fighting with the katana, so the check below
			// proves the fight went on while it was held.
			int kills = EnemySpawner.Instance.SpawnedEnemiesCount;
			// The filter limits taps to enemies, so the loop fights until the katana's time runs
			// out.
			TapUntil(() => Hero.CurrentWeapon == null, 900, o => o is Enemy);
			Assert.True(EnemySpawner.Instance.SpawnedEnemiesCount > kills);
			Assert.True(katana.UsingTime <= 0f);
			Assert.DoesNotContain(Global.AllInteractiveObjects, o => o is Weapon);

			// The knife thrower's knife is caught by a tap and becomes the hero's, for one throw.
			FramesUntil(() => EnemyProjectile != null && InReach(Hero.GetOrientationTo(EnemyProjectile)) == EnemyProjectile, 900);
			var knife = EnemyProjectile;
			Assert.Equal("KnifeProjectile", knife.Profile.name);
			int health = Hero.Health;
			Run(Tap(Hero.GetOrientationTo(knife)));
			Assert.True(knife.IsDead);
			Assert.Equal("Knife", Hero.CurrentWeapon.Profile.name);
			// The caught knife is good for a single hit.
			Assert.Equal(1, Hero.CurrentWeapon.HitCount);

			FramesUntil(() => InReach(UnitBase.Side.Right) is Enemy, 600);
			var target = (Enemy)InReach(UnitBase.Side.Right);
			Run("tap right");
			FramesUntil(() => Hero.CurrentWeapon == null, 60);
			// Single requires exactly one character-team projectile, the thrown knife, flying
			// right toward the target.
			var thrown = Global.AllInteractiveObjects.OfType<Projectile>().Single(p => p.Team == Unit.Team.Character);
			Assert.Equal(UnitBase.Side.Right, thrown.FlightSide);
			FramesUntil(() => target.IsDead, 120);
			Assert.True(target.IsDead);
			// Catching and throwing back the knife costs no health.
			Assert.Equal(health, Hero.Health);

			// A shuriken is struck away; the next one, left alone, hurts.
			FramesUntil(() => EnemyProjectile != null && InReach(Hero.GetOrientationTo(EnemyProjectile)) == EnemyProjectile, 900);
			var shuriken = EnemyProjectile;
			Run(Tap(Hero.GetOrientationTo(shuriken)), "wait 0.5");
			Assert.True(shuriken.IsDead);
			Assert.Equal(health, Hero.Health);

			FramesUntil(() => EnemyProjectile != null, 900);
			// After a second projectile is seen, the hero is left idle until it hurts him, which
			// costs exactly one health.
			FramesUntil(() => Hero.Health < health, 600);
			Assert.Equal(health - 1, Hero.Health);
		}

		[Fact]
		public void J12_ASubBossStrikeOpensItsHintColumn_RightTapsClearHints_AnExpiredHintHurts_ItDiesAtTheEnd()
		{
			StartLevel("ep2_level_2");
			// Clears ordinary enemies until the sub-boss is the nearest enemy in reach on the
			// right.
			TapUntil(() => Enemies.Any(e => e.IsSubboss) && InReach(UnitBase.Side.Right) is Enemy && ((Enemy)InReach(UnitBase.Side.Right)).IsSubboss, 900);
			var boss = Enemies.Single(e => e.IsSubboss);
			Run("tap right");
			FramesUntil(() => BossGUI.Instance != null, 30);
			Assert.Same(boss, Global.CurrentBoss);
			var hints = BossGUI.Instance.BossHitHintTransforms.ToList();
			// One hint per boss action: seven here, four on the right and then three on the left.
			Assert.Equal(boss.Actions.Count, hints.Count);
			// Hints stand on the side each hit must land: right, then left after the flip.
			Assert.Equal(new[] { 1f, 1f, 1f, 1f, -1f, -1f, -1f }, hints.Select(h => Mathf.Sign(h.localPosition.x)));

			FramesUntil(() => CanTap, 60);
			Run("tap right");
			// A correct tap clears exactly one hint.
			Assert.Equal(hints.Count - 1, BossGUI.Instance.BossHitHintTransforms.Count());

			// Left alone, the nearest hint runs out: the boss strikes and the column moves back.
			int health = Hero.Health;
			float nearest = 0f;
			// The assignment sits behind the hurt test, so once the hero is hurt, nearest keeps
			// the last height read before the strike. The wait also ends if the hint drops below
			// zero.
			FramesUntil(() => Hero.Health < health || (nearest = BossGUI.Instance.BossHitHintTransforms.First().localPosition.y) < 0f, 600);
			Assert.Equal(health - 1, Hero.Health);
			Assert.Equal(hints.Count - 1, BossGUI.Instance.BossHitHintTransforms.Count());
			// The strike leaves six hints and pushes the column back up more than 100 units.
			Assert.True(BossGUI.Instance.BossHitHintTransforms.First().localPosition.y > nearest + 100f);

			FightBoss();
			FramesUntil(() => boss.IsDead, 60);
			Assert.True(boss.IsDead);
			Assert.Null(Global.CurrentBoss);
			// Fighting the rest out costs no further health, and the boss GUI closes afterwards.
			Assert.Equal(health - 1, Hero.Health);
			FramesUntil(() => BossGUI.Instance == null, 120);
			Assert.Null(BossGUI.Instance);
		}

		/// <summary>
		/// Waits up to 600 frames, then taps whether or not the wait succeeded.
		/// </summary>
		private void TapWhenInReach(UnitBase.Side side)
		{
			FramesUntil(() => InReach(side) is Enemy && CanTap, 600);
			Run(Tap(side));
		}

		[Fact]
		public void J14_LeftRightLeftWithinTheComboTimeGrantsItsBuffAndRaisesTheMultiplier()
		{
			StartLevel("ep2_level_3");
			// Single requires exactly one combo asset under DesignData/Combos.
			var combo = Resources.LoadAll<ComboProfile>("DesignData/Combos").Single();
			var buff = (KiStrikesBuffProfile)combo.Buff;
			TapWhenInReach(UnitBase.Side.Left);
			TapWhenInReach(UnitBase.Side.Right);
			// Two taps of the left-right-left pattern grant nothing yet.
			Assert.Empty(AbstractBuff.AllBuffs);
			TapWhenInReach(UnitBase.Side.Left);
			int multiplier = Multiplier;
			FramesUntil(() => AbstractBuff.ExecutedBuffs.Any(), 30);

			var running = Assert.IsType<KiStrikesBuff>(AbstractBuff.ExecutedBuffs.Single());
			Assert.Same(buff, running.BaseProfile);
			Assert.Same(ComboController.Instance, running.BuffStarter);
			Assert.Equal(multiplier + buff.ScoreMultiplierIncrease, Multiplier);
			// Extra reach is HitRange × (RangeFactor − 1) to three decimals; for example, a range
			// of 2 with factor 1.5 adds 1.
			Assert.Equal(Hero.HitRange * (buff.RangeFactor - 1f), Hero.AdditionalHitRange, 3);

			// Converts the buff's Duration to frames at 60 per second and allows 30 frames more
			// before expecting it gone.
			FramesUntil(() => !AbstractBuff.AllBuffs.Any(), (int)(buff.Duration * 60) + 30);
			Assert.Empty(AbstractBuff.AllBuffs);
		}

		[Fact]
		public void J15_KillsChargeEachSelectedSkill_AFullSkillFiresItsBuff_KillsByLethalBlowChargeNothing()
		{
			StartLevel("ep2_level_4", () => InGameData.Instance.Progress.PlayerProgress.SelectedSkillsModifiable = new System.Collections.Generic.List<string> { "lethal_blow", "tree_of_life" });
			var skills = SkillsController.Instance.CurrentSkills;
			Assert.Equal(new[] { "lethal_blow", "tree_of_life" }, skills.Select(s => s.SkillName));
			// Takes the grid children that have an "Image" child, in grid order, matching the
			// skill order.
			var icons = CombatSceneGuiMap.Instance.SkillsGrid.GetChildList().Where(c => c.FindChild("Image") != null).Select(c => c.FindChild("Image").GetComponent<UI2DSprite>()).ToList();
			Assert.Equal(0f, icons[0].fillAmount);

			TapUntil(() => skills[0].KillCount == 2, 900, o => o is Enemy);
			Assert.Equal(2, skills[1].KillCount);
			// Two kills fill 2/5 and 2/6, so lethal_blow needs 5 kills and tree_of_life needs 6.
			Assert.Equal(2f / 5f, icons[0].fillAmount, 3);
			Assert.Equal(2f / 6f, icons[1].fillAmount, 3);
			Assert.Empty(AbstractBuff.AllBuffs);

			TapUntil(() => AbstractBuff.AllBuffs.Any(), 900, o => o is Enemy);
			var lethalBlow = Assert.IsType<LethalBlowBuff>(AbstractBuff.AllBuffs.Single());
			Assert.Same(skills[0], lethalBlow.BuffStarter);
			Assert.True(skills[0].IsSkillStarted);
			// Firing resets lethal_blow's count to 0, while tree_of_life was charged by the same
			// five kills.
			Assert.Equal(0, skills[0].KillCount);

			// Lethal blow fells the next blockers at the first strike; kills by it charge nothing.
			TapUntil(() => Enemies.Any(e => e.Profile.name == "Blocker"), 600, o => o is Enemy);
			var blocker = Enemies.Where(e => e.Profile.name == "Blocker").OrderBy(e => Mathf.Abs(e.Pos.x - Hero.Pos.x)).First();
			FramesUntil(() => InReach(Hero.GetOrientationTo(blocker)) == blocker && CanTap, 600);
			Run(Tap(Hero.GetOrientationTo(blocker)));
			Assert.True(blocker.IsDead);
			// tree_of_life is still at 5, so the kills made while lethal blow runs charge no
			// skill.
			Assert.Equal(5, skills[1].KillCount);

			int maxHealth = Hero.MaxHealth;
			// After lethal blow ends, the sixth ordinary kill fires tree_of_life and raises
			// maximum health by one.
			TapUntil(() => Hero.MaxHealth > maxHealth, 1800, o => o is Enemy);
			Assert.True(lethalBlow == null);
			Assert.Equal(maxHealth + 1, Hero.MaxHealth);
			Assert.False(skills[0].IsSkillStarted);
		}

		[Fact]
		public void J16_TheLastFoeDiesByAFinishingMove_SlowMotionCloseUpWithoutTheHud_ATouchEndsIt()
		{
			StartLevel("ep2_level_5");
			// Fights until the spawner is done and a single enemy is left alive.
			TapUntil(() => EnemySpawner.Instance.IsAllEnemiesSpawned && Enemies.Count() == 1, 1800, o => o is Enemy);
			var last = Enemies.Single();
			var side = Hero.GetOrientationTo(last);
			FramesUntil(() => InReach(side) == last && CanTap, 600);
			Run(Tap(side));

			var finishing = CriticalDeathBuff.Instance;
			Assert.NotNull(finishing);
			Assert.Same(last, finishing.Enemy);
			Assert.True(last.KilledByCriticalDeath);
			// The finishing move pulls the last foe to within half a unit of the hero, to one
			// decimal.
			Assert.Equal(0.5f, Mathf.Abs(last.Pos.x - Hero.Pos.x), 1);
			Assert.Equal(CombatCamera.CameraMode.Custom, CombatCamera.Instance.CurrentMode);
			Assert.False(CombatSceneGuiMap.Instance.LeftHitZone.gameObject.activeSelf);
			Assert.True(AbstractBuff.LockInputAny);
			Run("wait 0.3");
			// After 0.3 seconds, character time is slowed while the finishing buff is still the
			// same instance.
			Assert.True(TimeWarpContoller.Instance.CharacterTimeWarpFactor < 1f);
			Assert.Same(finishing, CriticalDeathBuff.Instance);

			// A touch on the same side ends the move, kills the foe and restores the HUD.
			Run(Tap(side), "wait 0.1");
			Assert.True(last.IsDead);
			Assert.Null(CriticalDeathBuff.Instance);
			Assert.True(CombatSceneGuiMap.Instance.LeftHitZone.gameObject.activeSelf);
			FramesUntil(() => Global.IsLevelComplete, 600);
			Assert.True(Global.IsLevelComplete);
		}

		[Fact]
		public void J17_AStrikeSlowsTheFoesForItsWarpsTime_ATouchOrAHurtCancelsTheWarpsThatSaySo()
		{
			StartLevel("ep2_level_5");
			var warps = TimeWarpContoller.Instance.CurrentTimeWarps;
			FramesUntil(() => InReach(UnitBase.Side.Right) is Enemy && CanTap, 600);
			Run("tap right");
			// A plain kill starts exactly one warp, of the enemy-death type.
			var death = warps.Single();
			Assert.Equal(TimeWarp.WarpType.EnemyDeath, death.Profile.WarpType);
			Frames(10);
			Assert.True(TimeWarpContoller.Instance.EnemyTimeWarpFactor < 1f);
			// Only enemies are slowed; the hero's time factor stays 1.
			Assert.Equal(1f, TimeWarpContoller.Instance.CharacterTimeWarpFactor);
			FramesUntil(() => !warps.Any(), 60);
			Assert.True(death.IsDone);
			Frames(1);
			// The finished warp leaves the list first; the enemies' factor is back to 1 one frame
			// later.
			Assert.Equal(1f, TimeWarpContoller.Instance.EnemyTimeWarpFactor);

			// The blocker's block slows the foes until the next touch.
			FramesUntil(() => InReach(UnitBase.Side.Left) is Enemy && CanTap, 600);
			Run("tap left");
			var block = warps.Single();
			Assert.Equal(TimeWarp.WarpType.EnemyBlock, block.Profile.WarpType);
			FramesUntil(() => CanTap, 60);
			Run("tap left");
			// The next touch removes the block warp.
			Assert.DoesNotContain(block, warps);

			// A hurt ends a warp that stops on it, and starts the hurt's own.
			FramesUntil(() => Enemies.Any(e => e.CurrentState == Unit.UnitState.Attack), 900);
			// An enemy-death warp is started by hand while an enemy attacks, so a hurt arrives
			// while it runs; the hurt removes it and leaves only its own warp.
			var slow = TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.EnemyDeath);
			int health = Hero.Health;
			FramesUntil(() => Hero.Health < health, 120);
			Assert.DoesNotContain(slow, warps);
			Assert.Equal(TimeWarp.WarpType.CharacterHurt, warps.Single().Profile.WarpType);
		}

		[Fact]
		public void J23_TheCameraFollowsTheHeroAndZoomsOnASubBoss_BackgroundsAndPropsLoadBlank_AQuakeCrashesTheProps()
		{
			StartLevel("ep2_level_6", () => InGameData.Instance.Progress.PlayerProgress.SelectedSkillsModifiable = new System.Collections.Generic.List<string> { "earth_quake" });
			var camera = CombatCamera.Instance;
			Assert.NotNull(camera.BackgroundSwitchController.CurrentBackground);
			Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Billboard>().Length);
			float combatFov = camera.CombatFov;
			// Field of view matches the combat value to one decimal before any fight.
			Assert.Equal(combatFov, camera.GetComponent<Camera>().fieldOfView, 1);

			// Props fall in and lie on the ground, two at the start.
			Run("wait 1");
			var props = DestructibleObjectsController.Instance.AllDestructibleObjects.ToList();
			Assert.Equal(2, props.Count);
			// After a second, both props rest at the hero's start height, to three decimals.
			Assert.All(props, p => Assert.Equal(Global.StartCharacterPosition.y, p.transform.position.y, 3));

			// The camera eases after the hero as he slides to a strike.
			FramesUntil(() => InReach(UnitBase.Side.Left) is Enemy && CanTap, 600);
			Run("tap left");
			Frames(8);
			float gap = Mathf.Abs(camera.transform.position.x - Hero.Pos.x);
			// Eight frames after the tap, the camera trails the hero by more than 0.1; a second
			// later, the gap is under half of that.
			Assert.True(gap > 0.1f);
			Run("wait 1");
			Assert.True(Mathf.Abs(camera.transform.position.x - Hero.Pos.x) < gap / 2f);

			// A sub-boss fight narrows the view; its end widens it again.
			TapUntil(() => Global.CurrentBoss != null, 1200, o => o is Enemy);
			// A second and a half lets the view change settle before the field of view is
			// compared.
			Run("wait 1.5");
			Assert.Equal(camera.CameraProfile.BossFightFov, camera.GetComponent<Camera>().fieldOfView, 1);
			FightBoss();
			Run("wait 1.5");
			Assert.Equal(combatFov, camera.GetComponent<Camera>().fieldOfView, 1);

			// The quake, once charged and touched off, crashes every prop in view.
			TapUntil(() => AbstractBuff.AllBuffs.OfType<EarthQuakeBuff>().Any(), 1800, o => o is Enemy);
			// A prop is in view when its x lies within half the scene width of the hero.
			var inView = DestructibleObjectsController.Instance.AllDestructibleObjects.Where(p => Mathf.Abs(p.transform.position.x - Hero.Pos.x) < camera.SceneWidth / 2f).ToList();
			Assert.NotEmpty(inView);
			// The tap touches off the charged quake.
			Run("tap left", "wait 1");
			Assert.All(inView, p => Assert.DoesNotContain(p, DestructibleObjectsController.Instance.AllDestructibleObjects));
			// Each prop in view leaves the controller's list and is deactivated.
			Assert.All(inView, p => Assert.False(p.gameObject.activeSelf));
		}

		[Fact]
		public void J59_AHurtShakesTheCameraAndItSettles_AFallingPropShakesItToo()
		{
			StartLevel("ep2_level_6");
			var camera = CombatCamera.Instance;
			FramesUntil(() => camera.GetComponent<CameraVerticalShaker>() != null, 120);
			Assert.NotNull(camera.GetComponent<CameraVerticalShaker>());
			// The early vertical shake removes itself within 120 frames and leaves the camera's
			// rotation at identity.
			FramesUntil(() => camera.GetComponent<CameraVerticalShaker>() == null, 120);
			Assert.Equal(Quaternion.identity, camera.transform.rotation);

			int health = Hero.Health;
			FramesUntil(() => Hero.Health < health, 900);
			var shaker = camera.GetComponent<CameraHorisontalShaker>();
			Assert.NotNull(shaker);
			Frames(3);
			Assert.NotEqual(0f, camera.transform.rotation.eulerAngles.y);
			// shaker == null uses Unity's equality for destroyed components, true once the
			// horizontal shake has removed itself.
			FramesUntil(() => shaker == null, 60);
			Assert.True(shaker == null);
			Assert.Equal(Quaternion.identity, camera.transform.rotation);
		}
	}
}
