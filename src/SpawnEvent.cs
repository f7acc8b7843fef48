/*
 * Timeline event that spawns enemies. It stores the enemy profile, optional alternative enemies,
 * the weapons and how each weapon is varied, plus state, mode-change and speed data. Random picks
 * for the enemy, drawn weapon and back weapon are rolled together on the first read of any Random
 * property or on RefreshRandomData. Those picks are then kept for the event's lifetime, and copies
 * start with no roll. The event's timeline box and color depend on which of enemy, state and mode
 * change are set.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class SpawnEvent : TimelineEvent
{
	/// <summary>
	/// Fixed uses the configured weapon. Random variants always pick from the matching list in the
	/// common combat profile. Possible variants pick the same way only about half the time and
	/// otherwise give no weapon.
	/// </summary>
	public enum WeaponVariation
	{
		Fixed,
		
		RandomMelee,
		PossibleMelee,
		
		RandomThrowing,
		PossibleThrowing,
		
		RandomMissile,
		PossibleMissile
	}

	public enum EventState
	{
		None,
		Start,
		End
	}

	public enum EventType
	{
		None,
		Wave,
		Throwing
	}

	public enum EventIndex
	{
		None = 0,
		Event1 = 1,
		Event2 = 2,
		Event3 = 3,
		Event4 = 4,
		Event5 = 5,
		Event6 = 6,
		Event7 = 7,
		Event8 = 8,
		Event9 = 9,
		Event10 = 10
	}
	
	public UnitBase.Side SpawnSide;
	public EnemyProfile EnemyType;
	public EnemyProfile[] AditionalEnemyTypes;
	public WeaponProfile WeaponType;
	public WeaponProfile BackWeaponType;
	public WeaponVariation DrawnWeaponVariation;
	public WeaponVariation BackWeaponVariation;
	public EventState EventStateType;
	public EventIndex EventNumber;
	public EventType EventTypeValue;
	public bool AllEnemiesRunning = false;

	public float SpeedFactor;
	public float WarpFactor;
	public float SubbossFastMoveMultiplier = 1.0f;

	public ModeChangeEvent ModeEvent = null;

	public bool UseRandomFeature;

	public SpawnEvent()
	{
	}

	public SpawnEvent(SpawnEvent src, bool? isTemp = null) : base(src)
	{
		SpawnTime = src.SpawnTime;
		SpawnSide = src.SpawnSide;
		EnemyType = src.EnemyType;
		// Arrays are copied with ToArray, so the new event can change its own entries without
		// touching the source's; the profiles inside the arrays are shared.
		AditionalEnemyTypes = src.AditionalEnemyTypes == null ? null : src.AditionalEnemyTypes.ToArray();
		DrawnWeaponVariation = src.DrawnWeaponVariation;
		BackWeaponVariation = src.BackWeaponVariation;
		WeaponType = src.WeaponType;
		SubbossFastMoveMultiplier = src.SubbossFastMoveMultiplier;
		SpeedFactor = src.SpeedFactor;
		WarpFactor = src.WarpFactor;
		AllEnemiesRunning = src.AllEnemiesRunning;
		UseRandomFeature = src.UseRandomFeature;
		BackWeaponType = src.BackWeaponType;
		EventStateType = src.EventStateType;
		EventNumber = src.EventNumber;
		EventTypeValue = src.EventTypeValue;
		// A null isTemp keeps the source's flag, which is what Clone relies on.
		IsTemp = isTemp == null ? src.IsTemp : isTemp.Value;
		Features = src.Features == null ? null : src.Features.ToArray();
		
		// ModeEvent gets a new instance so the copy's settings can be edited separately. A null
		// source ModeEvent leaves the copy's ModeEvent null.
		if (src.ModeEvent != null)
		{
			ModeEvent = new ModeChangeEvent();
			ModeEvent.IsEnabled = src.ModeEvent.IsEnabled;
			ModeEvent.NewGameMode = src.ModeEvent.NewGameMode;
		}
	}

	/// <summary>
	/// Set once the random picks are made. It is never copied, so each copy rolls its own picks.
	/// </summary>
	private bool _randomInitialized;
	
	private EnemyProfile _randomEnemyType;
	private WeaponProfile _randomDrawnWeapon;
	private WeaponProfile _randomBackWeapon;
	
	private const float PossibleWeaponChance = 0.5f;
	
	[Serializable]
	public class ModeChangeEvent
	{
		public GameModeProfileBase NewGameMode;
		public bool IsEnabled;
	}

	public EnemyProfile RandomEnemyType
	{
		get
		{
			RefreshRandomData();
			return _randomEnemyType;
		}
		private set
		{
			_randomEnemyType = value;
		}
	}

	public WeaponProfile RandomDrawnWeapon
	{
		get
		{
			RefreshRandomData();
			return _randomDrawnWeapon;
		}
		private set
		{
			_randomDrawnWeapon = value;
		}
	}
	
	public WeaponProfile RandomBackWeapon
	{
		get
		{
			RefreshRandomData();
			return _randomBackWeapon;
		}
		private set
		{
			_randomBackWeapon = value;
		}
	}

	public EnemyFeatureProfile[] Features = new EnemyFeatureProfile[0];

	/// <summary>
	/// Within this class, only the copy constructor assigns it.
	/// </summary>
	public bool IsTemp { get; private set; }

	public override float TimelineWidth
	{
		get
		{
			return 50;
		}
	}
	
	public override float TimelineHeight
	{
		get
		{
			// Double-sided events, meaning those with a start or end state or an enabled mode
			// change, get a box 170 tall instead of 50.
			return IsDoubleSidedEvent ? 170 : 50;
		}
	}
	
	public override float TimelineSelectedWidth
	{
		get
		{
			return TimelineWidth + 2;
		}
	}
	
	public override float TimelineSelectedHeight
	{
		get
		{
			return TimelineHeight + 2;
		}
	}

	private bool IsDoubleSidedEvent
	{
		get
		{
			return EventStateType != EventState.None || (ModeEvent != null && ModeEvent.IsEnabled);
		}
	}

	public override Color Color
	{
		get
		{
			// Enemy color takes priority over the state colors, which take priority over the red
			// of an enabled mode change. Blue covers every other case.
			if(EnemyType != null)
			{
				return EnemyType.EnemyColor;
			}
			else if(EventStateType != EventState.None)
			{
				return EventStateType == EventState.Start ? Color.white : new Color(0.7f, 0.7f, 0.7f);
			}
			else if(ModeEvent != null && ModeEvent.IsEnabled)
			{
				return Color.red;
			}
			else
			{
				return Color.blue;
			}
		}
	}
	
	public void RefreshRandomData()
	{
		if(_randomInitialized)
		{
			return;
		}
		
		// Set once here so that repeated reads of the Random properties return the same picks.
		_randomInitialized = true;
		
		RandomDrawnWeapon = RandomWeapon(DrawnWeaponVariation, WeaponType);
		RandomBackWeapon = RandomWeapon(BackWeaponVariation, BackWeaponType);
		RandomEnemyType = RandomEnemyProfile();
	}

	private EnemyProfile RandomEnemyProfile()
	{
		if(AditionalEnemyTypes == null || AditionalEnemyTypes.Length == 0)
		{
			return EnemyType;
		}
		
		// Range with int arguments excludes the upper bound, so there are Length plus one
		// outcomes, and the last one maps to EnemyType. With 2 extra types, each of the three
		// profiles has a one in three chance.
		var resultIndex = Random.Range(0, AditionalEnemyTypes.Length + 1);
		return resultIndex == AditionalEnemyTypes.Length ? EnemyType : AditionalEnemyTypes[resultIndex];
	}
	
	private WeaponProfile RandomWeapon(WeaponVariation variation, WeaponProfile fixedWeapon)
	{
		// The profile source falls back from Global to InGameData, and then to loading the asset
		// from Resources.
		var commonCombatSceneProfile = Global.Instance != null
                ? Global.Instance.CommonCombatSceneProfile
                : InGameData.Instance != null
                    ? InGameData.Instance.CommonCombatSceneProfile
                    : Resources.Load<CommonCombatSceneProfile>("DesignData/Common/CommonCombatSceneProfile");
		
		switch(variation)
		{
			case WeaponVariation.Fixed:
				return fixedWeapon;

			case WeaponVariation.RandomMelee:
				return commonCombatSceneProfile.MeleeWeapons[Random.Range(0, commonCombatSceneProfile.MeleeWeapons.Count)];

			case WeaponVariation.RandomThrowing:
				return commonCombatSceneProfile.BigThrowingWeapons
					[Random.Range(0, commonCombatSceneProfile.BigThrowingWeapons.Count)];

			case WeaponVariation.RandomMissile:
				return commonCombatSceneProfile.SmallThrowingWeapons
					[Random.Range(0, commonCombatSceneProfile.SmallThrowingWeapons.Count)];

			case WeaponVariation.PossibleMelee:
				// A Random.value above 0.5 yields no weapon, so a weapon is given in about half
				// the cases.
				return Random.value > PossibleWeaponChance
					? null
					: commonCombatSceneProfile.MeleeWeapons[Random.Range(0, commonCombatSceneProfile.MeleeWeapons.Count)];

			case WeaponVariation.PossibleThrowing:	
				return Random.value > PossibleWeaponChance
					? null
					: commonCombatSceneProfile.BigThrowingWeapons
												[Random.Range(0, commonCombatSceneProfile.BigThrowingWeapons.Count)];

			case WeaponVariation.PossibleMissile:
				return Random.value > PossibleWeaponChance
					? null
					: commonCombatSceneProfile.SmallThrowingWeapons
												[Random.Range(0, commonCombatSceneProfile.SmallThrowingWeapons.Count)];

			default:
				// Values outside the enum give no weapon.
				return null;
		}
	}

	public override TimelineEvent Clone()
	{
		return new SpawnEvent(this);
	}
}
