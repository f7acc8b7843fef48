/*
 * Checks what the buffs of equipped items do in a level: which buff components ItemBuffController
 * makes, and how they change health, score multipliers, dropped gold, skill costs, blocked hits
 * and resurrection. Apart from the first test, each test builds profiles with Profile.
 * StartWearing puts those profiles on three shop items during StartLevel's map callback, and the
 * test then watches the hero, the skills or the drops. HitsUntilHealthBelow counts entries into
 * the hurt state, not health lost, so hits that a perk absorbs are still counted.
 */
using System;
using System.Linq;
using BuffProfiles;
using FatalFight.Shop;
using UnityEngine;
using UniversalLib;
using Xunit;

namespace Game.Tests
{
	// Perks of the items the hero wears: each equipped item's buff is made when the level starts and
	// changes the fight through EventController. The rules tests put other items' profiles on the
	// shop's items (the monk, his helmet and his costume), grouped by what they change.
	public class ItemBuffTests : ServerMenuTest
	{
		private static T Profile<T>(Action<T> set = null) where T : ItemBuffProfile
		{
			// A new profile instance that exists only in memory; the caller's action sets its
			// fields before it is worn.
			var profile = ScriptableObject.CreateInstance<T>();
			if (set != null)
			{
				set(profile);
			}
			return profile;
		}

		// Starts the level with the monk, the helmet and the costume wearing these profiles.
		private void StartWearing(ItemBuffProfile monk, ItemBuffProfile helmet, ItemBuffProfile costume, string level = "ep1_level_1", Action onMap = null)
		{
			// The profiles are set on the map, before the level starts, because the buffs are made
			// when it starts.
			StartLevel(level, () =>
			{
				EquipItems.GetItem(IngameCurrencyPurchase.Monk).Data.Buff = monk;
				EquipItems.GetItem(IngameCurrencyPurchase.Helmet_1).Data.Buff = helmet;
				EquipItems.GetItem(IngameCurrencyPurchase.Body_17).Data.Buff = costume;
				// Body_17 also goes into the body slot, so its costume is worn.
				InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems.SetItem(ItemType.Body, IngameCurrencyPurchase.Body_17);
				if (onMap != null)
				{
					onMap();
				}
			});
		}

		// Waits until the hero's health falls below the given value; counts the hits he took on the way
		// (each puts him in the hurt state, whether or not it cost health).
		private static int HitsUntilHealthBelow(int health, int maxFrames = 3000)
		{
			int hits = 0;
			var state = Hero.CurrentState;
			FramesUntil(() =>
			{
				// A hit counts once, on the frame the hero enters the hurt state, however long the
				// state lasts.
				hits += Hero.CurrentState == Unit.UnitState.Hurt && state != Unit.UnitState.Hurt ? 1 : 0;
				state = Hero.CurrentState;
				return Hero.Health < health;
			}, maxFrames);
			return hits;
		}

		[Fact]
		public void J18_ACostumeEquippedInTheShopAbsorbsTheFirstHitsOfTheLevel()
		{
			SavePlayer(0, 0, new[] { IngameCurrencyPurchase.Body_17 });
			OpenMap();
			Run("click CustomizeShopButton", "wait 0.5", "click BodyTab", "click body_17/Action", "wait 0.5", "click ExitButton", "wait 0.5");
			StartFromMap("ep1_level_1");

			// Exactly two buff components are made, in this order.
			Assert.Equal(new[] { typeof(KaiHatGeneralItemBuff), typeof(KaiCostumeTraditionalItemBuff) },
				ItemBuffController.Instance.GetComponents<AbstractItemBuff>().Select(b => b.GetType()));
			// Four hits pass before health falls below 3.
			Assert.Equal(4, HitsUntilHealthBelow(3));
			Assert.Equal(2, Hero.Health);
		}

		[Fact]
		public void HealthPerks_AddToTheHerosHealthAtTheStartAndWithKills_OnceAgainOnARestart()
		{
			StartWearing(
				Profile<GirlCharacterItemBuffProfile>(p => p.Skill = Resources.Load<SkillProfile>("DesignData/Skills/tornado")),
				Profile<KaiAccessoryFoodBasketItemBuffProfile>(p => p.MinHealthAdd = p.MaxHealthAdd = 2),
				Profile<KaiCostumeZombieItemBuffProfile>(p => p.KillsToAddHealth = 2));
			// The basket adds exactly 2 health, since its minimum and maximum are both 2.
			Assert.Equal(8, Hero.MaxHealth);
			Assert.Equal(8, Hero.Health);
			Assert.Equal(new[] { "tornado" }, SkillsController.Instance.CurrentSkills.Select(s => s.SkillName));
			Assert.Equal(24, SkillsController.Instance.CurrentSkills.Single().RequiredKillCount);

			// Two kills (spawned enemies minus living ones) reach KillsToAddHealth, which adds one
			// health and one maximum health.
			PlayUntil(() => EnemySpawner.Instance.SpawnedEnemiesCount - Enemies.Count() >= 2);
			Assert.Equal(9, Hero.MaxHealth);
			Assert.Equal(9, Hero.Health);

			Run("click PauseButton", "wait 0.5", "click RestartButton", "click YesButton", "wait 2", "click PlayButton", "wait 0.5");
			// After the restart the three buffs are made again, and the kill bonus is gone.
			Assert.Equal(3, ItemBuffController.Instance.GetComponents<AbstractItemBuff>().Length);
			Assert.Equal(8, Hero.MaxHealth);
			Assert.Equal(8, Hero.Health);
		}

		[Fact]
		public void ScorePerks_RaiseTheMultipliersStartAndEachGain()
		{
			StartWearing(
				Profile<KaiHatTraditionalItemBuffProfile>(),
				Profile<KaiAccessoryToolboxItemBuffProfile>(),
				Profile<KaiCostumeRavagedItemBuffProfile>(p => p.MinHealth = 3));
			Assert.Equal(4, Multiplier);
			PlayUntil(() => Score > 0);
			Assert.True(Score == 70 || Score == 100, Score.ToString());
		}

		[Fact]
		public void CurrencyAndDropPerks_ScaleTheGoldDroppedAndTheTotal()
		{
			StartWearing(
				Profile<KaiHatTraditionalItemBuffProfile>(p => p.CurrencyMultiplier.Value = 2f),
				Profile<KaiHatPandaHeadItemBuffProfile>(),
				Profile<KaiHatPeasantItemBuffProfile>(),
				onMap: () => Resources.Load<DropProfile>("DesignData/Common/DropProfile").Settings = new DropSettings { SingleGoldChance = 0.5f });
			// With these perks the multiplier starts at 5, and dropped gold over the level comes
			// to 60.
			Assert.Equal(5, Multiplier);
			PlayUntil(() => Global.IsLevelComplete);
			Assert.Equal(60, DropController.Instance.GoldEarned);
		}

		[Fact]
		public void SkillPerks_ChangeWhatEachSkillCosts_AScrollChargesThemAll()
		{
			StartWearing(
				Profile<KaiCostumeGeneralItemBuffProfile>(),
				Profile<GirlAccessoryFanItemBuffProfile>(),
				Profile<KaiAccessoryGiantScrollItemBuffProfile>(),
				onMap: () =>
				{
					var progress = InGameData.Instance.Progress.PlayerProgress;
					// Three skills are opened and selected, so all three are in play.
					progress.OpenedSkills.AddRange(new[] { "heavenly_swords", "tornado", "frost_ray" });
					progress.SelectedSkillsModifiable = progress.OpenedSkills.ToList();
				});
			var skills = SkillsController.Instance.CurrentSkills;
			// Each skill's kill cost after the perks: 8, 9 and 15.
			Assert.Equal(new[] { 8, 9, 15 }, skills.Select(s => s.RequiredKillCount));
			Frames(2);
			// Two frames in, every skill has started, charged by the scroll.
			Assert.All(skills, s => Assert.True(s.IsSkillStarted));
		}

		[Fact]
		public void ShieldPerks_BlockTheHitsTheirRulesName()
		{
			StartWearing(
				Profile<KaiHatPumpkinHeadItemBuffProfile>(),
				Profile<GirlCostumeEnforcerItemBuffProfile>(p => p.AditionalCombos = new ComboProfile[0]),
				null, "ep1_level_2");
			// Two hits pass before health falls below 2.
			Assert.Equal(2, HitsUntilHealthBelow(2));
			Assert.Equal(1, Hero.Health);
			int spawned = EnemySpawner.Instance.SpawnedEnemiesCount;
			// While the remaining enemies are cleared, health stays 1 and no more are spawned.
			FramesUntil(() => !Enemies.Any(), 1200);
			Assert.Equal(1, Hero.Health);
			Assert.Equal(spawned, EnemySpawner.Instance.SpawnedEnemiesCount);

			Projectile shuriken = null;
			// Waits for the level's first projectile; EventController must return false for it.
			FramesUntil(() => (shuriken = Global.AllInteractiveObjects.OfType<Projectile>().FirstOrDefault()) != null, 1200);
			Assert.False(EventController.AllowHitCharacter(shuriken));
			// A later hit still takes the last health.
			HitsUntilHealthBelow(1);
			Assert.Equal(0, Hero.Health);
		}

		[Fact]
		public void ResurrectionPerks_RaiseTheHeroOnceEach_TheCostumeFirst()
		{
			StartWearing(
				null,
				Profile<GirlAccessoryBuddhaStatueItemBuffProfile>(),
				Profile<KaiCostumeZombieItemBuffProfile>(p =>
				{
					p.ResurrectionProfile = Resources.Load<ResurrectionProfile>("DesignData/Common/PhoenixResurrectionProfile");
					p.ResurrectionChance = 1f;
					p.StartHealthAdd = 0;
				}));
			var healths = new System.Collections.Generic.List<int>();
			// The hero dies and comes back twice: first at 1 health from the costume's phoenix
			// profile, then at 3 from the statue.
			for (int death = 0; death < 2; death++)
			{
				FramesUntil(() => Hero.IsDead, 2400);
				FramesUntil(() => !Hero.IsDead, 600);
				healths.Add(Hero.Health);
			}
			Assert.Equal(new[] { 1, 3 }, healths);
			Assert.False(Global.IsGameOver);
			// The third death is final.
			FramesUntil(() => Hero.IsDead, 2400);
			FramesUntil(() => Global.IsGameOver, 600);
			Assert.True(Global.IsGameOver);
		}
	}
}
