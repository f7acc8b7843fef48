/*
 * ScriptableObject holding one level's setup: character health, speed factors, destructible object
 * spawning, rewards, star thresholds, and a timeline of spawn and acceleration events. The two
 * event lists hold the stored data. AllEvents is a merged view sorted by SpawnTime, which every
 * mutating method rebuilds through UpdateAllEvents. Static helpers load scenarios from Resources
 * and convert between level names, numbers and indices.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using System.Linq;
using UniversalLib;
using UniversalLib.Messages;

[Serializable]
public class LevelScenario : ScriptableObject
{
	public int CharacterHealth = 10;
	public float EnemySpeedFactor = 1.0f;
	public float DefaultWarpFactor = 1.0f;

	public float ChainingFactor = 2;
	
	public int StartDestructibleObjects = 5;
	public float DestrObjMinCharacterDistance = 0.2f;
	public float DestrObjMaxCharacterDistance = 0.8f;
	public float DestrObjNextObjectTimer = 3;
	
	public int LevelIndex;
	public GameModeProfileBase GameMode;
	public SoundControllerProfile.MusicSounds Music = SoundControllerProfile.MusicSounds.Fight;
	
	public LevelBackgroundProfile Layer;

	[PlatformSpecific]
	public List<SkillProfile> CompleteLevelSkills = new List<SkillProfile>();

	public List<SpawnEvent> SpawnEvents = new List<SpawnEvent>();
	public List<AccelerationEvent> AccelerationEvents = new List<AccelerationEvent>();

	public List<GameObject> DestructibleObjectsPrefabs = new List<GameObject>();

	public ProgressMessage.ConsumableData[] FirstTimeRewards
	{
		get
		{
			return _firstTimeRewards;
		}
		set
		{
			_firstTimeRewards = value;
		}
	}

	public ProgressMessage.ConsumableData[] MasteryRewards
	{
		get
		{
			return _masteryRewards;
		}
		set
		{
			_masteryRewards = value;
		}
	}

	/// <summary>
	/// FormerlySerializedAs lets Unity load values saved under the public field name into this
	/// private field.
	/// </summary>
	[SerializeField, FormerlySerializedAs("FirstTimeRewards"), PlatformSpecific]
	private ProgressMessage.ConsumableData[] _firstTimeRewards = new ProgressMessage.ConsumableData[0];

	[SerializeField, FormerlySerializedAs("MasteryRewards"), PlatformSpecific]
	private ProgressMessage.ConsumableData[] _masteryRewards = new ProgressMessage.ConsumableData[0];

	private bool _rewardsInitialized;

	public static LevelScenario GetLevelByName(string levelName)
	{
		// Resources.Load returns null when no asset exists at DesignData/Levels/ followed by the
		// given name.
		return Resources.Load<LevelScenario>("DesignData/Levels/" + levelName);
	}

	public int TimelineEventsCount
	{
		get
		{
			return SpawnEvents.Count + AccelerationEvents.Count;
		}
	}

	private List<TimelineEvent> _allEvents;
	
	public List<TimelineEvent> AllEvents
	{
		get
		{
			// Rebuilt lazily on the first read and whenever the merged list is empty, so a
			// scenario with no events rebuilds it on every access.
			if(_allEvents == null || _allEvents.Count == 0)
			{
				UpdateAllEvents();
			}
			return _allEvents;
		}
		protected set
		{
			_allEvents = value;
		}
	}

	public void AddTimelineEvent(TimelineEvent timelineEvent)
	{
		if(timelineEvent == null)
		{
			return;
		}
		
		// Routed by runtime type. An event of any other TimelineEvent subtype is not stored,
		// though the merged list is still rebuilt.
		var spawnEvent = timelineEvent as SpawnEvent;
		var accelerationEvent = timelineEvent as AccelerationEvent;
		
		if(spawnEvent != null)
		{
			SpawnEvents.Add(spawnEvent);
		}
		else if(accelerationEvent != null)
		{
			AccelerationEvents.Add(accelerationEvent);
		}
		UpdateAllEvents();
	}
	
	public void Resort()
	{
		AllEvents = AllEvents.OrderBy(x => x.SpawnTime).ToList();
		UpdateAllEvents();
	}
	
	public void RemoveEvent(Guid id)
	{
		SpawnEvents.RemoveAll(x => x.Id == id);
		AccelerationEvents.RemoveAll(x => x.Id == id);
		UpdateAllEvents();
	}
	
	public void RemoveTempEvents()
	{
		if (SpawnEvents == null)
		{
			return;
		}
		
		// Only spawn events carry IsTemp, so acceleration events are left untouched.
		SpawnEvents.RemoveAll(x => x.IsTemp);
		UpdateAllEvents();
	}
	
	public void UpdateAllEvents()
	{
		if(_allEvents == null)
		{
			_allEvents = new List<TimelineEvent>();
		}
		// The same list instance is reused, so a list obtained earlier from AllEvents sees the
		// refreshed contents. List.Sort is not stable, so events that share a SpawnTime may change
		// their relative order.
		_allEvents.Clear();
		_allEvents.AddRange(SpawnEvents.Select(e => (TimelineEvent)e));
		_allEvents.AddRange(AccelerationEvents.Select(e => (TimelineEvent)e));
		_allEvents.Sort((a, b) => a.SpawnTime.CompareTo(b.SpawnTime));
	}

	public int GetStarsCount(int score)
	{
		if(score == 0 || score < BronzeStarScore)
		{
			return 0;
		}
		else if(score < SilverStarScore)
		{
			return 1;
		}
		else if(score < GoldStarScore)
		{
			return 2;
		}
		else
		{
			return 3;
		}
	}

	public void RefreshRandomData()
	{
		foreach(var spawnEvent in SpawnEvents)
		{
			// Each spawn event rolls its random enemy and weapons only once, so this call fixes
			// them up front rather than on first read.
			spawnEvent.RefreshRandomData();
		}
	}
	
	public string PreloaderTextKey;
	public int FlawlessCompleteScore;
	public int BronzeStarScore;
	public int SilverStarScore;
	public int GoldStarScore;

	public GameTutorialProfile Tutorial;
	
	public bool IsSurvival;
	public SurvivalProfile SurvivalProfile;
	
	public static bool NameToLevelAndEpisode(string name, out int level, out int episode)
	{
		// "ep2_level_5" becomes "2_level_5", then "2 5", giving episode 2 and level 5. Both
		// outputs are set to 0 on any failure.
		var nameParts = name.Replace("ep", string.Empty).Replace("_level_", " ").Split(' ').ToList();

		if(nameParts.Count < 2
			|| !int.TryParse(nameParts[0], out episode)
			|| !int.TryParse(nameParts[1], out level))
		{
			level = episode = 0;
			return false;
		}
		return true;
	}
	
	public static int LevelNumberToIndex(int number)
	{
		// The index is the number times 11, and the reverse uses integer division. So 3 maps to
		// 33, and both 33 and 35 map back to 3.
		return number * 11;
	}
	
	public static int IndexToLevelNumber(int index)
	{
		return index / 11;
	}
}
