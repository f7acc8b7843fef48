/*
 * Serves as a static hub: other code adds delegates to the public processor lists, and game code
 * calls the matching Process, On or Allow method to run them. Value hooks are chained in list
 * order, with each processor receiving the previous one's result, and most integer results are
 * rounded once at the end. Permission hooks combine boolean answers, and notification hooks call
 * every processor in turn. The lists are static, so registrations outlive any one instance. The
 * component clears them when it wakes, running the reset callbacks, and again when it is
 * destroyed, without running them.
 */
using System.Collections.Generic;
using System.Linq;

using JetBrains.Annotations;

using BuffProfiles;

using Pathfinding;

using UniversalLib;

using UnityEngine;

public class EventController : MonoBehaviour
{
	/// <summary>
	/// Clearing on wake drops registrations left from an earlier scene or instance, and runs the
	/// reset callbacks registered before this point.
	/// </summary>
	private void Awake ()
	{
		ClearAll (true);
	}

	/// <summary>
	/// Clears without notifying, so any reset callbacks still registered here are discarded unrun.
	/// </summary>
	private void OnDestroy ()
	{
		ClearAll (false);
	}

	/// <summary>
	/// Other lists are emptied before the reset callbacks run, so anything a callback registers
	/// lands in the fresh lists and survives this call.
	/// </summary>
	public static void ClearAll (bool sendResetEvent)
	{
		WeaponGrabbedProcessors.Clear ();
		ScoreMultiplierResetProcessors.Clear ();
		ScoreMultiplierIncreaseProcessors.Clear ();
		MaxHealthProcessors.Clear ();
		SkillKillCountProcessors.Clear ();
		DropChanceProcessors.Clear ();
		AllowHitCharacterProcessors.Clear ();
		EnemyKilledProcessors.Clear ();
		BuffStartedProcessors.Clear ();
		AllowStartBuffProcessors.Clear ();
		ScoreIncreaseProcessors.Clear ();
		SelectedSkillsProcessors.Clear ();
		AvailableCombosProcessors.Clear ();
		TimeWarpProcessors.Clear ();
		SubbossScenarioSpeedProcessors.Clear ();
		HatFlyDownProcessors.Clear ();
		FlawlessDurationProcessors.Clear ();
		SkillDurationProcessors.Clear ();
		CharacterHurtProcessors.Clear ();
		ItemsResetProcessors.Clear ();
		TotalCurrencyProcessors.Clear ();
		EnemyActionIterationProcessors.Clear ();

		// The snapshot is taken and the list emptied before invoking, because a callback that adds
		// to the live list during foreach would make List enumeration throw. Each callback
		// therefore fires at most once per clear.
		var eventResetProcessors = EventsResetProcessors.ToArray ();
		EventsResetProcessors.Clear ();

		if (sendResetEvent)
		{
			foreach (var processor in eventResetProcessors)
			{
				processor ();
			}
		}
	}

	/// <summary>
	/// Starts at 1 with no processors and at 0 otherwise, so registered processors build the
	/// multiplier from zero rather than scaling a default. For example, no processors gives 1, and
	/// one processor returning score + 2 gives 2.
	/// </summary>
	public static int ProcessScoreMultiplierReset (bool isInitialization)
	{
		float score = ScoreMultiplierResetProcessors.Count == 0
			? 1
			: 0;

		foreach (var processor in ScoreMultiplierResetProcessors)
		{
			score = processor (score, isInitialization);
		}

		return Mathf.RoundToInt (score);
	}

	/// <summary>
	/// Each processor returns an int that is widened back to float for the next one, so
	/// intermediate values are already whole.
	/// </summary>
	public static int ProcessScoreMultiplierIncrease (float newScore)
	{
		foreach (var processor in ScoreMultiplierIncreaseProcessors)
		{
			newScore = processor (newScore);
		}

		return Mathf.RoundToInt (newScore);
	}

	/// <summary>
	/// Silver, gold and boosters share TotalCurrencyProcessors; the currency tag tells each
	/// processor which total it is adjusting. Value is overwritten after each call so the next
	/// processor sees the running amount.
	/// </summary>
	public static int ProcessTotalSilver (float silver)
	{
		var totalCurrency = new CurrencyInfo (silver, CurrencyInfo.Currency.Silver);
		foreach (var processor in TotalCurrencyProcessors)
		{
			totalCurrency.Value = processor (totalCurrency);
		}

		return Mathf.RoundToInt (totalCurrency.Value);
	}

	public static int ProcessTotalGold (float gold)
	{
		var totalCurrency = new CurrencyInfo (gold, CurrencyInfo.Currency.Gold);
		foreach (var processor in TotalCurrencyProcessors)
		{
			totalCurrency.Value = processor (totalCurrency);
		}

		return Mathf.RoundToInt (totalCurrency.Value);
	}

	public static int ProcessTotalBoosters (float boosters)
	{
		var totalCurrency = new CurrencyInfo (boosters, CurrencyInfo.Currency.Booster);
		foreach (var processor in TotalCurrencyProcessors)
		{
			totalCurrency.Value = processor (totalCurrency);
		}

		return Mathf.RoundToInt (totalCurrency.Value);
	}

	/// <summary>
	/// Processors adjust a standard and an extra part through ref parameters, and the sum is
	/// clamped to at least 1. For example, standard 3 cut to -2 with extra 1 sums to -1 and returns
	/// 1.
	/// </summary>
	public static int ProcessMaxHealth (int maxHealth)
	{
		int standardHealth = maxHealth;
		int extraHealth = 0;

		foreach (var processor in MaxHealthProcessors)
		{
			processor (ref standardHealth, ref extraHealth);
		}

		return Mathf.Max (1, standardHealth + extraHealth);
	}

	public static int ProcessSkillKillCount (float currentCount, [NotNull] SkillProfile profile)
	{
		foreach (var processor in SkillKillCountProcessors)
		{
			currentCount = processor (currentCount, profile);
		}

		return Mathf.RoundToInt (currentCount);
	}

	/// <summary>
	/// Each processor gets a new CurrencyInfo holding the running chance plus a currency tag, so
	/// the shared DropChanceProcessors can tell silver, gold, double silver, stamina and booster
	/// chances apart. Chances are returned unrounded.
	/// </summary>
	public static float ProcessSilverDropChance (float silverChance)
	{
		foreach (var processor in DropChanceProcessors)
		{
			silverChance = processor (new CurrencyInfo (silverChance, CurrencyInfo.Currency.Silver));
		}

		return silverChance;
	}

	public static float ProcessGoldDropChance (float goldChance)
	{
		foreach (var processor in DropChanceProcessors)
		{
			goldChance = processor (new CurrencyInfo (goldChance, CurrencyInfo.Currency.Gold));
		}

		return goldChance;
	}

	public static float ProcessDoubleSilverDropChance (float doubleSilverChance)
	{
		foreach (var processor in DropChanceProcessors)
		{
			doubleSilverChance = processor (new CurrencyInfo (doubleSilverChance, CurrencyInfo.Currency.DoubleSilver));
		}

		return doubleSilverChance;
	}

	public static float ProcessStaminaDropChance (float staminaChance)
	{
		foreach (var processor in DropChanceProcessors)
		{
			staminaChance = processor (new CurrencyInfo (staminaChance, CurrencyInfo.Currency.Stamina));
		}

		return staminaChance;
	}

	public static float ProcessBoostreDropChance (float boosterChance)
	{
		foreach (var processor in DropChanceProcessors)
		{
			boosterChance = processor (new CurrencyInfo (boosterChance, CurrencyInfo.Currency.Booster));
		}

		return boosterChance;
	}

	/// <summary>
	/// Stops at the first processor that refuses, and later ones are not called; an empty list
	/// allows the hit.
	/// </summary>
	public static bool AllowHitCharacter([NotNull] IInteractiveObject attacker)
	{
		foreach (var processor in AllowHitCharacterProcessors)
		{
			if (!processor (attacker))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// killer may be null and hitType may be absent, and processors must accept both.
	/// </summary>
	public static void OnEnemyKilled ([NotNull] Enemy enemy, [CanBeNull] ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
	{
		foreach (var processor in EnemyKilledProcessors)
		{
			processor (enemy, killer, isCriticalHit, hitType);
		}
	}

	public static void OnBuffStarted ([NotNull] AbstractBuff abstractBuff)
	{
		foreach (var processor in BuffStartedProcessors)
		{
			processor (abstractBuff);
		}
	}

	/// <summary>
	/// Unlike AllowHitCharacter, every processor runs even after one refuses, since &amp;= does not
	/// short-circuit. Any false gives false, and an empty list allows the buff.
	/// </summary>
	public static bool AllowStartBuff ([NotNull] AbstractBuff abstractBuff)
	{
		var result = true;
		foreach (var processor in AllowStartBuffProcessors)
		{
			result &= processor (abstractBuff);
		}

		return result;
	}

	/// <summary>
	/// Chained, then rounded once: for example, 10 doubled to 20, then plus 0.6, gives 20.6 and
	/// returns 21.
	/// </summary>
	public static int ProcessScoreIncrease (float scoreAdd)
	{
		foreach (var processor in ScoreIncreaseProcessors)
		{
			scoreAdd = processor (scoreAdd);
		}

		return Mathf.RoundToInt (scoreAdd);
	}

	/// <summary>
	/// A processor may return a different array, which replaces the one passed to the next; the
	/// caller gets the last processor's array.
	/// </summary>
	[NotNull]
	public static SkillProfile[] ProcessSelectedSkills ([NotNull] SkillProfile[] skills)
	{
		foreach (var processor in SelectedSkillsProcessors)
		{
			skills = processor (skills);
		}

		return skills;
	}

	public static void OnWeaponGrabbed ([NotNull] Weapon weapon, [NotNull] Unit unit)
	{
		foreach (var processor in WeaponGrabbedProcessors)
		{
			processor (weapon, unit);
		}
	}

	[NotNull]
	public static ComboProfile[] ProcessCombos ([NotNull] ComboProfile[] combos)
	{
		foreach (var processor in AvailableCombosProcessors)
		{
			combos = processor (combos);
		}


		return combos;
	}

	[NotNull]
	public static TimeWarpProfile ProcessTimeWarp ([NotNull] TimeWarpProfile profile)
	{
		foreach (var processor in TimeWarpProcessors)
		{
			profile = processor (profile);
		}

		return profile;
	}

	/// <summary>
	/// Returns speed unchanged when no processor is registered.
	/// </summary>
	public static float ProcessSubbossScenarioSpeed (float speed, Enemy enemy)
	{
		foreach (var processor in SubbossScenarioSpeedProcessors)
		{
			speed = processor (speed, enemy);
		}

		return speed;
	}

	public static void ProcessHatFlyDown ([NotNull] AbstractItemBuff hatBuff)
	{
		foreach (var processor in HatFlyDownProcessors)
		{
			processor (hatBuff);
		}
	}

	public static float ProcessFlawlessDuration (float duration)
	{
		foreach (var processor in FlawlessDurationProcessors)
		{
			duration = processor (duration);
		}

		return duration;
	}

	/// <summary>
	/// skillProfile may be null and is passed through as is to each processor.
	/// </summary>
	public static float ProcessSkillDuration (float duration, [CanBeNull] SkillProfile skillProfile)
	{
		foreach (var processor in SkillDurationProcessors)
		{
			duration = processor (duration, skillProfile);
		}

		return duration;
	}

	public static void ProcessItemsReset ()
	{
		foreach (var processor in ItemsResetProcessors)
		{
			processor ();
		}
		// After the item reset notifications, every list, including ItemsResetProcessors, is
		// cleared and the reset callbacks fire, as on wake.
		ClearAll (true);
	}

	public static void ProcessEnemyActionIteration (Enemy enemy, EnemyActionBase action)
	{
		foreach (var processor in EnemyActionIterationProcessors)
		{
			processor (enemy, action);
		}
	}

	public static void ProcessCharacterHurt (int damage)
	{
		foreach (var processor in CharacterHurtProcessors)
		{
			processor (damage);
		}
	}

	/// <summary>
	/// Public, static and mutable: any code may add or remove processors, and they run in list
	/// order, so order of registration decides chaining order.
	/// </summary>
	public static List<WeaponGrabbedProcessor> WeaponGrabbedProcessors = new List<WeaponGrabbedProcessor> ();
	public static List<ScoreMultiplierResetProcessor> ScoreMultiplierResetProcessors = new List<ScoreMultiplierResetProcessor> ();
	public static List<ScoreMultiplierIncreaseProcessor> ScoreMultiplierIncreaseProcessors = new List<ScoreMultiplierIncreaseProcessor> ();
	public static List<MaxHealthProcessor> MaxHealthProcessors = new List<MaxHealthProcessor> ();
	public static List<SkillKillCountProcessor> SkillKillCountProcessors = new List<SkillKillCountProcessor> ();
	public static List<DropChanceProcessor> DropChanceProcessors = new List<DropChanceProcessor> ();
	public static List<AllowHitCharacterProcessor> AllowHitCharacterProcessors = new List<AllowHitCharacterProcessor> ();
	public static List<EnemyKilledProcessor> EnemyKilledProcessors = new List<EnemyKilledProcessor> ();
	public static List<BuffStartedProcessor> BuffStartedProcessors = new List<BuffStartedProcessor> ();
	public static List<AllowStartBuffProcessor> AllowStartBuffProcessors = new List<AllowStartBuffProcessor> ();
	public static List<ScoreIncreaseProcessor> ScoreIncreaseProcessors = new List<ScoreIncreaseProcessor> ();
	public static List<SelectedSkillsProcessor> SelectedSkillsProcessors = new List<SelectedSkillsProcessor> ();
	public static List<AvailableCombosProcessor> AvailableCombosProcessors = new List<AvailableCombosProcessor> ();
	public static List<TimewarpProcessor> TimeWarpProcessors = new List<TimewarpProcessor> ();
	public static List<SubbossScenarioSpeedProcessor> SubbossScenarioSpeedProcessors = new List<SubbossScenarioSpeedProcessor> ();
	public static List<HatFlyDownProcessor> HatFlyDownProcessors = new List<HatFlyDownProcessor> ();
	public static List<FlawlessDurationProcessor> FlawlessDurationProcessors = new List<FlawlessDurationProcessor> ();
	public static List<SkillDurationProcessor> SkillDurationProcessors = new List<SkillDurationProcessor> ();
	public static List<ItemsResetProcessor> ItemsResetProcessors = new List<ItemsResetProcessor> ();
	public static List<EventsResetProcessor> EventsResetProcessors = new List<EventsResetProcessor> ();
	public static List<EnemyActionIterationProcessor> EnemyActionIterationProcessors = new List<EnemyActionIterationProcessor> ();
	public static List<CharacterHurtProcessor> CharacterHurtProcessors = new List<CharacterHurtProcessor> ();
	public static List<TotalCurrencyProcessor> TotalCurrencyProcessors = new List<TotalCurrencyProcessor> ();

	public delegate void WeaponGrabbedProcessor ([NotNull]Weapon weapon, Unit unit);
	public delegate float ScoreMultiplierResetProcessor (float newScore, bool isInitialization);
	/// <summary>
	/// Returning int means each increase processor rounds its own output before the next processor
	/// sees it.
	/// </summary>
	public delegate int ScoreMultiplierIncreaseProcessor (float newScore);
	/// <summary>
	/// Both values are passed by reference, so each processor sees and changes the totals left by
	/// the previous one.
	/// </summary>
	public delegate void MaxHealthProcessor (ref int standardHealth, ref int extraHealth);
	public delegate float SkillKillCountProcessor (float currentCount, SkillProfile skillProfile);
	public delegate float DropChanceProcessor (CurrencyInfo dropRate);
	public delegate bool AllowHitCharacterProcessor ([NotNull] IInteractiveObject attacker);
	public delegate void EnemyKilledProcessor ([NotNull] Enemy enemy, [CanBeNull] ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType);
	public delegate void BuffStartedProcessor ([NotNull] AbstractBuff abstractBuff);
	public delegate bool AllowStartBuffProcessor ([NotNull] AbstractBuff abstractBuff);
	public delegate float ScoreIncreaseProcessor (float scoreAdd);
	[NotNull]
	public delegate SkillProfile[] SelectedSkillsProcessor ([NotNull] SkillProfile[] skills);
	[NotNull]
	public delegate ComboProfile[] AvailableCombosProcessor ([NotNull] ComboProfile[] skills);
	[NotNull]
	public delegate TimeWarpProfile TimewarpProcessor ([NotNull] TimeWarpProfile warpProfile);
	public delegate float TotalCurrencyProcessor(CurrencyInfo totalCurrency);
	public delegate float SubbossScenarioSpeedProcessor (float speed, Enemy enemy);
	public delegate void HatFlyDownProcessor ([NotNull] AbstractItemBuff hatBuff);
	public delegate float FlawlessDurationProcessor (float duration);
	public delegate float SkillDurationProcessor (float duration, [CanBeNull] SkillProfile skillProfile);
	public delegate void ItemsResetProcessor ();
	/// <summary>
	/// Within this class these run only from ClearAll with sendResetEvent true, after being removed
	/// from the list.
	/// </summary>
	public delegate void EventsResetProcessor ();
	public delegate void EnemyActionIterationProcessor (Enemy enemy, EnemyActionBase action);
	public delegate void CharacterHurtProcessor (int damage);
}
