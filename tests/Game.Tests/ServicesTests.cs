/*
 * Plays ep1_level_1 and checks what the game's services record along the way. Analytics hits and
 * Crashlytics keys come from screens, clicks and logged errors, and sounds play at the volumes
 * saved in the options. Enemy and effect objects freed to their pools are handed out again. Hits
 * and Sounds read the recorded hits and the sound instances, which each test inspects after
 * driving the level through the inherited StartLevel, Run, Frames and PlayUntil.
 */
using System.Collections.Generic;
using System.Linq;
using Fabric.Crashlytics;
using FMOD.Studio;
using FMODUnity;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Analytics, sound and pooling as the game uses them while it is played.
	public class ServicesTests : CombatTest
	{
		/// <summary>
		/// Hits are kept in the order they were sent, and J56 reads the first and the last two by
		/// index, so that order matters.
		/// </summary>
		private static IReadOnlyList<string> Hits
		{
			get { return GoogleAnalyticsV4.instance.Hits; }
		}

		/// <summary>
		/// Stopped and released instances stay in the list, because the tests check Stopped and
		/// Released on them after the fact.
		/// </summary>
		private static IEnumerable<EventInstance> Sounds(string path)
		{
			return RuntimeManager.Instances.Where(i => i.Path == path);
		}

		[Fact]
		public void J56_ScreensClicksAndErrorsReachAnalyticsAndCrashKeysCrashlytics()
		{
			StartLevel("ep1_level_1");
			// Pause, the leave-level menu, then declining it: this produces the quit dialog's
			// screen hit and the NoButton click event checked below.
			Run("click PauseButton", "wait 0.5", "click MenuButton", "wait 0.5", "click NoButton");

			Assert.Equal("True", Crashlytics.KeyValues["Device Supported"]);
			Assert.Equal("session start", Hits[0]);
			Assert.Contains("screen: Start screen", Hits);
			Assert.Contains("screen: Combat Scene", Hits);
			Assert.Contains("event: Game state/Start level/ep1_level_1/0", Hits);
			Assert.Contains("screen: Quit level dialog", Hits);
			Assert.Contains("event: GUI interaction/Button click/Leave level -> NoButton/0", Hits);

			// An ordinary Debug.Log must not count as an error. Only LogError adds an exception
			// hit, with a screen hit just before it, and a recorded Crashlytics exception.
			int errors = EngineLoop.ErrorCount;
			Debug.Log("The hero stands");
			Assert.Equal(errors, EngineLoop.ErrorCount);
			Debug.LogError("Lost the hero");
			Assert.StartsWith("exception: ### first exception ### Lost the hero", Hits.Last());
			// The error's screen hit lands just before its exception hit, so it sits at the
			// second-to-last index.
			Assert.StartsWith("screen: Exception: [ buffs:", Hits[Hits.Count - 2]);
			Assert.Equal(new[] { "Error: Lost the hero" }, Crashlytics.RecordedExceptions);
		}

		[Fact]
		public void J57_MapAndFightPlayOneMusicTrackEachAndEventsTheirSoundsAtTheSavedVolumes()
		{
			// The lambda runs on the map before the fight, so the map's music and the options
			// dialog are checked there.
			StartLevel("ep1_level_1", () =>
			{
				var epic = Sounds("event:/Music/Epic").Single();
				Assert.True(epic.Started && !epic.Stopped);
				Run("wait 1", "click OptionsButton", "wait 0.5");
				// Music at 0.5 and effects at 0.8 are distinct, so each volume assertion shows
				// which slider fed which sound.
				GameHost.FindActive("MusicVolume").GetComponent<UISlider>().value = 0.5f;
				GameHost.FindActive("EffectsVolume").GetComponent<UISlider>().value = 0.8f;
				Run("click ApplyButton", "wait 0.5");
				Assert.Equal(0.5f, epic.Volume);
			});
			// Once the fight opens, the map's track is stopped and a single fight track plays at
			// the saved music volume.
			Assert.True(Sounds("event:/Music/Epic").Single().Stopped);
			var fight = Sounds("event:/Music/Fight").Single();
			Assert.True(fight.Started && !fight.Stopped);
			Assert.Equal(0.5f, fight.Volume);

			// Punches are one-shots that are started and released, and they play at the effects
			// volume.
			PlayUntil(() => Sounds("event:/Damage/Death").Any());
			var punch = Sounds("event:/Attack/Punch").First();
			Assert.True(punch.Started && punch.Released);
			Assert.Equal(0.8f, punch.Volume);
			// Of all music instances, only the fight track is still not stopped.
			Assert.Single(RuntimeManager.Instances.Where(i => i.Path.StartsWith("event:/Music/") && !i.Stopped));
		}

		[Fact]
		public void J58_AnEnemyFreedAfterItsDeathIsTheObjectALaterSpawnReuses()
		{
			StartLevel("ep1_level_1");
			FramesUntil(() => Enemies.Any(), 600);
			var first = Enemies.First();
			var firstObject = first.gameObject;
			PlayUntil(() => first.IsDead);
			// Death alone is not enough: the object is freed only once it is deactivated, and a
			// later spawn can take it only after that.
			PlayUntil(() => !firstObject.activeSelf);

			// The same GameObject returning active and alive shows that the pool handed it out
			// again.
			PlayUntil(() => Enemies.Any(e => e.gameObject == firstObject));
			Assert.True(firstObject.activeSelf);
			Assert.False(Enemies.Single(e => e.gameObject == firstObject).IsDead);
		}

		// Over the budget, the oldest ordinary effect goes, one a frame; an important one stays. A
		// freed effect's object serves the next one.
		[Fact]
		public void EffectsOverTheBudgetAreDroppedOldestFirstAndTheirObjectsReused()
		{
			StartLevel("ep1_level_1");
			var prefab = new GameObject("TestEffect");
			prefab.SetActive(false);
			var fx = FxController.Instance;
			// The important effect is started first, so it is the oldest and would be dropped
			// first if importance did not keep it.
			var important = fx.StartEffect(prefab, null, true);
			var effects = Enumerable.Range(0, 19).Select(i => fx.StartEffect(prefab, null)).ToList();
			Frames(10);

			var live = effects.Where(e => e.Effect.activeSelf).ToList();
			// These asserts hold together only with a budget of 15. The important effect plus 14
			// ordinary ones stay, so the five oldest of the 19 are dropped, one a frame, within
			// the ten frames.
			Assert.Equal(fx.MaxParticles - 1, live.Count);
			Assert.True(important.Effect.activeSelf);
			Assert.Equal(effects.Skip(5), live);

			var next = fx.StartEffect(prefab, null);
			// The next effect takes an object freed by one of the five dropped.
			Assert.Contains(next.Effect, effects.Take(5).Select(e => e.Effect));
		}

		// An effect removed twice, as a mode's reset does after a restart freed it, is pooled once.
		[Fact]
		public void AnEffectRemovedTwiceIsHandedOutOnce()
		{
			StartLevel("ep1_level_1");
			var prefab = new GameObject("TestEffect");
			prefab.SetActive(false);
			var fx = FxController.Instance;
			var effect = fx.StartEffect(prefab, null);
			// If the second removal pooled the object again, the two starts below would get the
			// same object.
			fx.RemoveFx(effect, false);
			fx.RemoveFx(effect, false);

			Assert.NotSame(fx.StartEffect(prefab, null).Effect, fx.StartEffect(prefab, null).Effect);
		}
	}
}
