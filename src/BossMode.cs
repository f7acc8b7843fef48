/*
 * Runs a boss game mode. SetLevel pulls wave blocks, marked by Start/End events, out of the level
 * scenario. An untracked BossPrefab enemy gets a BossData, and each kill or destroy of that boss
 * respawns the next profile from its BossTypes list. At the start of each round cycle, a respawn
 * may also launch a wave or throwing sequence as coroutines. Those sequences temporarily change
 * TimeWarpContoller factors and keep the boss pinned relative to the character. The level
 * completes once every BossData has used all its types. The listener is registered in Start and
 * removed in Erase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class BossMode : GameModeBase<BossModeProfile>, IInteractiveObjectListener
{
	/// <summary>
	/// Settings and events for one wave. A null SpeedFactor or WarpFactor leaves the current
	/// TimeWarpContoller value unchanged. After SetLevel, SpawnEvents times are relative to the
	/// wave's earliest event.
	/// </summary>
	public new class WaveData
	{
		public SpawnEvent.EventType EventType;
		public float? SpeedFactor;
		public float? WarpFactor;
		public bool AllEnemiesRunning;
		public List<SpawnEvent> SpawnEvents = new List<SpawnEvent>();
	}

	/// <summary>
	/// Progress of one tracked boss prefab. UsedBossCount indexes the next entry of BossTypes to
	/// spawn. ThrowBossCounter counts down the rounds of the current cycle. ThrowIndex selects the
	/// Profile.WaveSpawn slot for the next cycle.
	/// </summary>
	private class BossData
	{
		public int UsedBossCount;
		public int ThrowBossCounter;
		public WaitEventType WaitEventType;
		public int HitCount;
		public int FullHitsCount;
		public int ThrowIndex;
		public Enemy Boss;
		public bool IsInEvent;
		public List<EnemyProfile> BossTypes = new List<EnemyProfile>();
	}

	/// <summary>
	/// Chooses whether the next respawn is triggered by the boss being killed or by its object
	/// being destroyed.
	/// </summary>
	private enum WaitEventType
	{
		WaitKill,
		WaitDestroy
	}

	private readonly List<BossData> _bosses = new List<BossData>();
	private readonly Dictionary<SpawnEvent.EventIndex, WaveData> _waves = new Dictionary<SpawnEvent.EventIndex, WaveData>();

	/// <summary>
	/// Non-null only while RespawnBoss calls SpawnEnemy, so AllowColorize can match the boss being
	/// created before BossData.Boss is assigned.
	/// </summary>
	private BossData _spawningBossData;
	private const float SmokeSwapSidePredictionTime = 0.2f;
	private const float SmokeDeathPredictionTime = 0.2f;

	public override string ModeName
	{
		get { return "boss"; }
	}

	public override bool CanCheckKillForCounter
	{
		get { return true; }
	}

	public override bool IsLevelObjectivesComplete
	{
		// Also requires that no respawn is in progress and that the last spawned boss of every
		// entry is dead or missing, not just that the lists are used up.
		get { return _bosses.All(boss => boss.UsedBossCount >= boss.BossTypes.Count && (boss.Boss == null || boss.Boss.IsDead)) && _spawningBossData == null && base.IsLevelObjectivesComplete; }
	}

	public override void Reset()
	{
		base.Reset();

		_bosses.Clear();
		CombatSceneGuiMap.Instance.HideSkills();
		CombatSceneGuiMap.Instance.ShowBossGui();
		CombatSceneGuiMap.Instance.SetBossHealth(1f);
	}

	public override bool CheckKillForCounter(IInteractiveObject interactiveObject)
	{
		var enemy = interactiveObject as Enemy;
		// Bosses do not count toward the kill counter; non-enemy objects and ordinary enemies do.
		return enemy == null || enemy.Type != Unit.UnitType.Boss;
	}

	public override void SetLevel(LevelScenario levelScenario)
	{
		// Waves are parsed only once, so a later call leaves both the stored waves and the new
		// scenario untouched.
		if (_waves.Count > 0)
			return;

		var eventIndex = SpawnEvent.EventIndex.None;

		// Sorting by time makes each Start/End pair enclose exactly the events scheduled between
		// them.
		levelScenario.SpawnEvents = levelScenario.SpawnEvents.OrderBy(se => se.SpawnTime).ToList();

		for (var i = 0; i < levelScenario.SpawnEvents.Count; i++)
		{
			var se = levelScenario.SpawnEvents[i];
			// A Start marker opens a wave. A speed or warp factor of about zero is treated as
			// unset, not as a zero factor.
			if (se.EventStateType == SpawnEvent.EventState.Start)
			{
				eventIndex = se.EventNumber;

				if (!_waves.ContainsKey(se.EventNumber))
				{
					_waves[se.EventNumber] = new WaveData();
				}

				WaveData wave = _waves[se.EventNumber];
				wave.EventType = se.EventTypeValue;
				wave.AllEnemiesRunning = se.AllEnemiesRunning;
				if (!Mathf.Approximately(se.SpeedFactor, 0f))
				{
					wave.SpeedFactor = se.SpeedFactor;
				}

				if (!Mathf.Approximately(se.WarpFactor, 0f))
				{
					wave.WarpFactor = se.WarpFactor;
				}
			}
			else if (se.EventStateType == SpawnEvent.EventState.End)
			{
				eventIndex = SpawnEvent.EventIndex.None;
			}
			else if (eventIndex != SpawnEvent.EventIndex.None)
			{
				_waves[eventIndex].SpawnEvents.Add(se);
			}

			// Markers and events inside a wave are removed from the main scenario, and i--
			// revisits the shifted index. Example: [A, Start1, B, End, C] leaves [A, C], and wave
			// 1 holds B.
			if (se.EventStateType != SpawnEvent.EventState.None || eventIndex != SpawnEvent.EventIndex.None)
			{
				levelScenario.SpawnEvents.RemoveAt(i);
				i--;
			}
		}

		foreach (var waveItem in _waves)
		{
			var wave = waveItem.Value;
			// Rebases the wave so its first event is at time zero. For example, times 12 and 13.5
			// become 0 and 1.5.
			var minTime = wave.SpawnEvents.Min(se => se.SpawnTime);
			for (var i = 0; i < wave.SpawnEvents.Count; i++)
			{
				wave.SpawnEvents[i].SpawnTime -= minTime;
			}
		}

		levelScenario.UpdateAllEvents();
		CombatSceneGuiMap.Instance.ShowBossGui();
	}

	/// <summary>
	/// Schedules a stored wave on the live scenario, starting at the spawner's current time.
	/// </summary>
	public void SpawnWave(SpawnEvent.EventIndex waveIndex)
	{
		if (!_waves.ContainsKey(waveIndex))
		{
			Debug.LogError("wave not found " + waveIndex);
			return;
		}

		var wave = _waves[waveIndex];
		// A new list, and each element is replaced by a newly constructed SpawnEvent, so the time
		// shift below does not touch the stored wave's events.
		var spawnEvents = new List<SpawnEvent>(wave.SpawnEvents);
		if (spawnEvents.Count == 0)
		{
			Debug.LogError("wave is empty " + waveIndex);
			return;
		}

		for (var i = 0; i < spawnEvents.Count; i++)
		{
			spawnEvents[i] = new SpawnEvent(spawnEvents[i], true);
			spawnEvents[i].SpawnTime += EnemySpawner.Instance.CurrentTime;
			spawnEvents[i].AllEnemiesRunning = wave.AllEnemiesRunning;
		}

		EnemySpawner.Instance.CurrentLevelScenario.SpawnEvents.AddRange(spawnEvents);
		EnemySpawner.Instance.CurrentLevelScenario.UpdateAllEvents();
	}

	private BossData CreateBossData(Enemy enemy)
	{
		// A ThrowBossRoundsCount of zero or less makes the boss wait for destroy from the start.
		var data = new BossData
		{
			UsedBossCount = 0,
			ThrowBossCounter = Profile.ThrowBossRoundsCount,
			WaitEventType = (Profile.ThrowBossRoundsCount <= 0) ? WaitEventType.WaitDestroy : WaitEventType.WaitKill,
			HitCount = 0
		};

		// Shuffles by drawing without replacement, so each profile appears exactly once in random
		// order.
		if (Profile.RandomRespawnProfileOrder)
		{
			data.BossTypes.Clear();
			var unusedProfiles = new List<EnemyProfile>(Profile.BossTypes);
			while (unusedProfiles.Count != 0)
			{
				var profileIndex = Random.Range(0, unusedProfiles.Count);
				data.BossTypes.Add(unusedProfiles[profileIndex]);
				unusedProfiles.RemoveAt(profileIndex);
			}
		}
		else
		{
			data.BossTypes = new List<EnemyProfile>(Profile.BossTypes);
		}

		foreach (var bossType in data.BossTypes)
		{
			// HitCount totals the non-Flip actions of every boss type, and FullHitsCount keeps
			// that starting total.
			data.HitCount += bossType.EnemyActionTypes.Count(x => x.CurrentAction != EnemyActionType.ActionType.Flip);
		}

		data.FullHitsCount = data.HitCount;

		_bosses.Add(data);

		return data;
	}

	/// <summary>
	/// Reports whether the next cycle-start respawn of this boss will read a WaveSpawn slot naming
	/// an event. ThrowIndex is one ahead of that slot because RespawnBoss increments it after
	/// reading.
	/// </summary>
	public bool IsEventWillFireOnDeath(Enemy boss)
	{
		foreach (var bossData in _bosses)
		{
			if (bossData.Boss != boss)
				continue;

			if (bossData.ThrowIndex < 1)
				return false;

			var eventIndex = (bossData.ThrowIndex - 1 < Profile.WaveSpawn.Count && bossData.ThrowIndex - 1 >= 0)
				? Profile.WaveSpawn[bossData.ThrowIndex - 1]
				: SpawnEvent.EventIndex.None;

			return eventIndex != SpawnEvent.EventIndex.None;
		}

		return false;
	}

	public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
	{
		foreach (var bossData in _bosses)
		{
			if (interactiveObject != bossData.Boss)
				continue;

			var enemyForce = interactiveObject as Enemy;
			var eventIndex = bossData.ThrowIndex - 1 >= 0 && bossData.ThrowIndex - 1 < Profile.WaveSpawn.Count
				? Profile.WaveSpawn[bossData.ThrowIndex - 1]
				: SpawnEvent.EventIndex.None;

			// Matches the condition under which RespawnBoss launches an event. Two smoke puffs are
			// scheduled SmokeDeathPredictionTime later: one 1.3 units from the dying boss, on the
			// side opposite its MainOrientation, and one where the boss will reappear.
			if (eventIndex != SpawnEvent.EventIndex.None
				&& bossData.ThrowBossCounter == Profile.ThrowBossRoundsCount
				&& enemyForce != null
				&& eventIndex != SpawnEvent.EventIndex.None
				&& _waves.ContainsKey(eventIndex)
				&& _waves[eventIndex].EventType != SpawnEvent.EventType.None)
			{
				var planTime = SmokeDeathPredictionTime + EnemySpawner.Instance.CurrentTime;
				var currentWave = _waves[eventIndex];
				var waveEventType = currentWave.EventType;
				// A throwing wave reappears on its first event's side. Other waves use the
				// character's orientation to the boss.
				var generatingWaveSide = currentWave.SpawnEvents.Count > 0 && waveEventType == SpawnEvent.EventType.Throwing
					? currentWave.SpawnEvents[0].SpawnSide
					: Global.Instance.Character.GetOrientationTo(enemyForce);
				var waveFallDist = GetWaveFallDist(bossData, generatingWaveSide);
				var wavePosition = Global.Instance.Character.Pos +
								   new Vector3(generatingWaveSide == UnitBase.Side.Left ? -waveFallDist : waveFallDist, 0f, 0f);
				var bossPosition = enemyForce.Pos +
								   new Vector3(1.3f * (enemyForce.MainOrientation == UnitBase.Side.Left ? 1 : -1), 0f, 0f);
				enemyForce.StartCoroutine(PlannedSmoke(enemyForce, bossPosition, planTime));
				enemyForce.StartCoroutine(PlannedSmoke(enemyForce, wavePosition, planTime));
			}

			// In the WaitKill phase the boss is replaced immediately, with the old object removed.
			if (bossData.WaitEventType == WaitEventType.WaitKill)
			{
				RespawnBoss(interactiveObject, true, bossData);
			}
		}
	}

	/// <summary>
	/// In the WaitDestroy phase the respawn waits for the object to be destroyed. The shortDeath
	/// flag is false, so RespawnBoss leaves removal to whatever destroyed it.
	/// </summary>
	public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject)
	{
		foreach (var bossData in _bosses)
		{
			if (bossData.WaitEventType == WaitEventType.WaitDestroy && interactiveObject == bossData.Boss)
			{
				RespawnBoss(interactiveObject, false, bossData);
			}
		}
	}

	/// <summary>
	/// HitCount counts down from FullHitsCount on each hurt event of a tracked boss.
	/// </summary>
	public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
	{
		foreach (var bossData in _bosses)
		{
			if (interactiveObject == bossData.Boss)
			{
				bossData.HitCount--;
			}
		}
	}

	public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
	{
		var enemyForce = interactiveObject as Enemy;
		// A BossPrefab enemy that is not yet tracked acts as a placeholder. It is reported killed,
		// given new BossData, and replaced at once by the first boss type.
		if (enemyForce != null &&
			enemyForce.Profile.EnemyType == Unit.UnitType.BossPrefab &&
			_bosses.All(bd => bd.Boss != enemyForce))
		{
			Global.Instance.OnInteractiveObjectKilled(enemyForce);

			var bossData = CreateBossData(interactiveObject as Enemy);
			RespawnBoss(interactiveObject, true, bossData);
		}
	}

	protected override void Start()
	{
		base.Start();

		// Paired with the removal in Erase so the mode receives kill, destroy, hurt and start
		// events only while active.
		InteractiveObjectListener.AddInteractiveObjectListener(this);
	}

	public override void Erase()
	{
		CombatSceneGuiMap.Instance.HideBossGui();
		CombatSceneGuiMap.Instance.ShowSkills();
		InteractiveObjectListener.RemoveInteractiveObjectListener(this);
	}

	/// <summary>
	/// Spawns the next boss type for bossData, optionally starts its event, and advances the round
	/// counters and the health bar.
	/// </summary>
	private void RespawnBoss(IInteractiveObject interactiveObject, bool shortDeath, BossData bossData)
	{
		var unityObject = interactiveObject as MonoBehaviour;
		if (unityObject == null)
			return;

		// Once this entry is exhausted, nothing spawns. When every entry is exhausted, the health
		// bar empties, and the level completes only if IsStartGameMode is set.
		if (bossData.UsedBossCount >= bossData.BossTypes.Count)
		{
			if (_bosses.All(boss => boss.UsedBossCount >= boss.BossTypes.Count))
			{
				if (IsStartGameMode)
				{
					Global.Instance.CompleteLevel();
				}

				CombatSceneGuiMap.Instance.SetBossHealth(0f);
			}

			return;
		}

		// pos is where the old body's motion effect starts, preferring the UnitMiddle point over
		// the unit position.
		var fxMap = interactiveObject.FxEventMap;
		var pos = interactiveObject.Pos;
		if (fxMap != null)
		{
			var middleTransform = fxMap.GetTransformByType(FxEventMapProfile.FxPoint.UnitMiddle);
			if (middleTransform != null)
			{
				pos = middleTransform.position;
			}
		}
		var respawnPos = interactiveObject.Pos;
		var side = Global.Instance.Character.GetOrientationTo(interactiveObject);
		// Default respawn point is RespawnDistance along x from the old position, negative when
		// the character's orientation to the object is Left.
		respawnPos += new Vector3(side == UnitBase.Side.Left ? -Profile.RespawnDistance : Profile.RespawnDistance, 0f, 0f);
		var eventIndex = SpawnEvent.EventIndex.None;
		var eventType = SpawnEvent.EventType.None;

		// Only on the first round of a cycle, when the counter still equals the full count: x
		// snaps to the body middle and a WaveSpawn slot is consulted. A Wave-type event spawns its
		// enemies now and moves the respawn point to the fall distance beside the character.
		if (bossData.ThrowBossCounter == Profile.ThrowBossRoundsCount && fxMap != null)
		{
			var middleTransform = fxMap.GetTransformByType(FxEventMapProfile.FxPoint.UnitMiddle);
			if (middleTransform != null)
			{
				respawnPos = new Vector3(middleTransform.position.x, respawnPos.y, respawnPos.z);
			}

			if (bossData.ThrowIndex >= 1 && Profile.WaveSpawn.Count > bossData.ThrowIndex - 1)
			{
				eventIndex = Profile.WaveSpawn[bossData.ThrowIndex - 1];
				eventType = _waves.ContainsKey(eventIndex) ? _waves[eventIndex].EventType : SpawnEvent.EventType.None;
				if (eventType == SpawnEvent.EventType.Wave)
				{
					SpawnWave(eventIndex);
					var waveFallDist = GetWaveFallDist(bossData, side);
					respawnPos = Global.Instance.Character.Pos +
								 new Vector3(side == UnitBase.Side.Left ? -waveFallDist : waveFallDist, 0f, 0f);
				}
			}

			bossData.ThrowIndex++;
		}

		// The old object is unregistered and destroyed before the replacement is spawned.
		if (shortDeath)
		{
			InteractiveObjectListener.OnInteractiveObjectDestoyed(interactiveObject);
			Global.Instance.AllInteractiveObjects.Remove(interactiveObject);
			Destroy(unityObject.gameObject);
		}

		_spawningBossData = bossData;
		// Each boss type is spawned facing Left at first, then reoriented toward the character
		// below.
		var enemyForce = EnemySpawner.Instance.SpawnEnemy(bossData.BossTypes[bossData.UsedBossCount],
			UnitBase.Side.Left, false, respawnPos);

		var boss = bossData.Boss = enemyForce;
		if (boss != null)
		{
			boss.MainOrientation = enemyForce.GetOrientationTo(Global.Instance.Character);
			boss.OrientToCharacter();

			if (shortDeath)
			{
				var motionEffect = MotionEffectController.Instance.StartMotionEffect(boss.gameObject, pos);
				if (motionEffect != null)
				{
					motionEffect.RunOnce = true;
				}
			}

			// Event coroutines run on the new boss, so they stop with its GameObject. Without an
			// event, a short-death respawn instead blocks toward the character one frame later.
			if (eventIndex != SpawnEvent.EventIndex.None)
			{
				if (eventType == SpawnEvent.EventType.Wave)
				{
					boss.StartCoroutine(EnemyWaveCoroutine(bossData, _waves[eventIndex]));
				}
				else if (eventType == SpawnEvent.EventType.Throwing && _waves.ContainsKey(eventIndex))
				{
					boss.StartCoroutine(ThrowingCoroutine(bossData, _waves[eventIndex]));
				}
			}
			else
			{
				if (shortDeath)
				{
					StartCoroutine(BlockCoroutine(boss));
				}
			}
		}

		_spawningBossData = null;

		if (enemyForce != null)
			enemyForce.DisableBoss = true;
		// Example with ThrowBossRoundsCount 2: counter 2→1 gives WaitKill; the next respawn 1→0
		// gives WaitDestroy and resets to 2, so each cycle is one kill-respawn followed by one
		// destroy-respawn.
		bossData.ThrowBossCounter--;
		bossData.UsedBossCount++;
		bossData.WaitEventType = (bossData.ThrowBossCounter <= 0) ? WaitEventType.WaitDestroy : WaitEventType.WaitKill;
		if (bossData.ThrowBossCounter <= 0)
			bossData.ThrowBossCounter = Profile.ThrowBossRoundsCount;

		var maxHealthSum = _bosses.Sum(b => b.BossTypes.Count);
		var currentHealthSum = _bosses.Sum(b => b.UsedBossCount);
		// Example with one entry of 3 types: after spawning the 1st, 2nd and 3rd, the bar shows
		// (3-1+1)/3 = 1, then 2/3, then 1/3. It reaches 0 only in the exhausted branch above.
		CombatSceneGuiMap.Instance.SetBossHealth((float) (maxHealthSum - currentHealthSum + _bosses.Count)/maxHealthSum);

		// Only a destroy-triggered respawn with no event plays the get-up animation.
		if (boss != null && !shortDeath && eventIndex == SpawnEvent.EventIndex.None)
		{
			StartCoroutine(StandUpCoroutine(boss));
		}
	}

	/// <summary>
	/// Plays the get-up clip from 10% of its length and locks the boss's state for one second so
	/// other logic cannot change it meanwhile.
	/// </summary>
	private IEnumerator StandUpCoroutine(Enemy boss)
	{
		boss.CurrentState = Unit.UnitState.StandUp;
		boss.LockState = true;
		boss.UnitAnimator.SetInteger("MainState", (int)Unit.MainAnimationState.StandUp);
		boss.UnitAnimator.SetInteger("StateType", 0);
		boss.UnitAnimator.Play("boss_get_up", -1, 0.1f);
		yield return new WaitForSeconds(1f);
		boss.LockState = false;
	}

	private IEnumerator BlockCoroutine(Enemy unit)
	{
		yield return null;
		unit.SimpleBlock(Global.Instance.Character);
	}

	/// <summary>
	/// Uses WaveFallDistance2 only when some boss is in an event on the same side of the character
	/// and this is not the first tracked boss. This keeps two bosses from landing at the same spot.
	/// </summary>
	private float GetWaveFallDist(BossData bossData, UnitBase.Side side)
	{
		var hasSameSideWave = _bosses.Exists(b => b.IsInEvent && Global.Instance.Character.GetOrientationTo(b.Boss) == side);
		return (!hasSameSideWave || bossData == _bosses[0]) ? Profile.WaveFallDistance1 : Profile.WaveFallDistance2;
	}

	/// <summary>
	/// Applies the wave's speed and warp overrides and returns an action that restores the previous
	/// values and clears IsInEvent. The event coroutines call it on each of their exits.
	/// </summary>
	private Action StartWarpSpeedChange(BossData bossData, WaveData waveData)
	{
		var startSpeedFactor = TimeWarpContoller.Instance.EnemySpeedFactor;
		var startWarpFactor = TimeWarpContoller.Instance.WarpFactor;
		var endAction = new Action(() =>
		{
			TimeWarpContoller.Instance.EnemySpeedFactor = startSpeedFactor;
			TimeWarpContoller.Instance.WarpFactor = startWarpFactor;
			bossData.IsInEvent = false;
		});

		if (waveData.SpeedFactor != null)
		{
			TimeWarpContoller.Instance.EnemySpeedFactor = waveData.SpeedFactor.Value;
		}

		if (waveData.WarpFactor != null)
		{
			TimeWarpContoller.Instance.WarpFactor = waveData.WarpFactor.Value;
		}
		return endAction;
	}

	/// <summary>
	/// Parks the inactive, hidden-hint boss beside the character and plays each throwing event in
	/// time order: it arms the required weapon, moves to the event's side, waits for the scheduled
	/// time, then throws and waits until the throw state ends. Afterwards the boss is reactivated
	/// and the character's chain is broken.
	/// </summary>
	private IEnumerator ThrowingCoroutine(BossData bossData, WaveData waveData)
	{
		var endAction = StartWarpSpeedChange(bossData, waveData);
		var throwingEvents = waveData.SpawnEvents;
		var enemy = bossData.Boss;

		bossData.IsInEvent = true;

		if (throwingEvents.Count == 0 || enemy == null)
		{
			endAction();
			yield break;
		}

		var waveFallDist = GetWaveFallDist(bossData, throwingEvents[0].SpawnSide);
		enemy.transform.position = Global.Instance.Character.Pos + new Vector3(throwingEvents[0].SpawnSide == UnitBase.Side.Left ? -waveFallDist : waveFallDist, 0f, 0f);
		yield return null;

		if (enemy == null || Global.Instance.Character == null)
		{
			endAction();
			yield break;
		}

		enemy.HitHint.IsVisible = false;

		var characterRelativePos = Vector3.zero;
		enemy.IsActive = false;
		enemy.SetAnimation(Unit.MainAnimationState.Idle);
		enemy.enabled = false;
		enemy.DisappearAfterThrowProjectile = false;

		Enemy.ScanForNextEnemy();

		// The schedule starts SmokeDeathPredictionTime from now, the same delay used for the death
		// smoke in OnInteractiveObjectKilled.
		var startTime = EnemySpawner.Instance.CurrentTime + SmokeDeathPredictionTime;
		for (var i = 0; i < throwingEvents.Count; i++)
		{
			var throwEvent = throwingEvents[i];

			if (enemy.CurrentWeapon == null || enemy.CurrentWeapon.Profile != throwEvent.RandomDrawnWeapon)
			{
				if (enemy.CurrentWeapon != null)
				{
					enemy.DropWeapon(null, true);
				}
				var weapon = Weapon.SpawnWeapon(throwEvent.RandomDrawnWeapon, enemy, true);
				weapon.HitCount = 100;
			}

			characterRelativePos = new Vector3(throwEvent.SpawnSide == UnitBase.Side.Left ? -waveFallDist : waveFallDist, 0f,
				0f);
			enemy.Pos = Global.Instance.Character.Pos + characterRelativePos;
			enemy.MainOrientation = enemy.GetOrientationTo(Global.Instance.Character);
			enemy.OrientToCharacter();
			enemy.SetAnimation(Unit.MainAnimationState.Idle);

			// When the next event is on the other side, puffs fire on both sides of the character
			// 0.2 s before this event's time. They are placed relative to the character at the
			// moment of firing.
			if (i != throwingEvents.Count - 1 && throwingEvents[i + 1].SpawnSide != throwEvent.SpawnSide)
			{
				var offset = new Vector3(throwingEvents[i + 1].SpawnSide == UnitBase.Side.Left ? -waveFallDist : waveFallDist, 0f, 0f);
				var smokeTime = startTime + throwingEvents[i].SpawnTime - SmokeSwapSidePredictionTime;
				enemy.StartCoroutine(PlannedSmoke(enemy, () => Global.Instance.Character.Pos + offset, smokeTime));
				enemy.StartCoroutine(PlannedSmoke(enemy, () => Global.Instance.Character.Pos - offset, smokeTime));
			}

			// While waiting, the boss is re-pinned beside the character every frame. If the
			// character is gone, the sequence ends and the time factors are restored.
			while (throwEvent.SpawnTime + startTime > EnemySpawner.Instance.CurrentTime)
			{
				yield return null;
				if (Global.Instance.Character != null)
				{
					enemy.transform.position = Global.Instance.Character.Pos + characterRelativePos;
				}
				else
				{
					endAction();
					yield break;
				}
			}

			enemy.enabled = true;
			enemy.ReadyForThrowProjectile = true;
			enemy.CurrentState = Unit.UnitState.ThrowProjectile;

			// The Enemy itself leaves ThrowProjectile after throwing, which ends this wait.
			while (enemy.CurrentState == Unit.UnitState.ThrowProjectile)
			{
				yield return null;
				if (Global.Instance.Character != null)
				{
					enemy.transform.position = Global.Instance.Character.Pos + characterRelativePos;
				}
				else
				{
					endAction();
					yield break;
				}
			}

			enemy.enabled = false;
		}

		yield return new WaitForSeconds(0.3f);
		if (Global.Instance.Character != null)
		{
			enemy.transform.position = Global.Instance.Character.Pos + characterRelativePos;
		}

		if (enemy == null)
		{
			endAction();
			yield break;
		}

		enemy.enabled = true;
		enemy.IsActive = true;

		Enemy.ScanForNextEnemy();

		Global.Instance.Character.BreakChain();

		enemy.HitHint.IsVisible = true;

		endAction();
	}

	/// <summary>
	/// Waits until smokeTime, then triggers FastSmoke twice: once at its default point and once
	/// moved to position.
	/// </summary>
	private IEnumerator PlannedDualSmoke(Enemy enemy, Vector3 position, float smokeTime)
	{
		while (EnemySpawner.Instance.CurrentTime < smokeTime)
		{
			yield return null;
		}

		enemy.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.FastSmoke);
		PlaySmoke(enemy, position);
	}

	/// <summary>
	/// Moves every effect returned by the FastSmoke event to the given position.
	/// </summary>
	private void PlaySmoke(Enemy enemy, Vector3 position)
	{
		var particels = enemy.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.FastSmoke);
		foreach (var particle in particels)
		{
			particle.Effect.transform.position = position;
		}
	}

	/// <summary>
	/// The position is evaluated only when the smoke fires, so it follows the character's movement.
	/// The overload below uses the position fixed at scheduling.
	/// </summary>
	private IEnumerator PlannedSmoke(Enemy enemy, Func<Vector3> positionFunc, float smokeTime)
	{
		while (EnemySpawner.Instance.CurrentTime < smokeTime)
		{
			yield return null;
		}

		PlaySmoke(enemy, positionFunc());
	}

	private IEnumerator PlannedSmoke(Enemy enemy, Vector3 position, float smokeTime)
	{
		while (EnemySpawner.Instance.CurrentTime < smokeTime)
		{
			yield return null;
		}

		PlaySmoke(enemy, position);
	}

	/// <summary>
	/// Hides the boss 0.3 units back on z and removes it from AllInteractiveObjects while the wave
	/// plays, keeping it at its offset from the character. It waits for a quiet spell, reappears
	/// with smoke, and is re-added 0.9 s of spawner time later.
	/// </summary>
	private IEnumerator EnemyWaveCoroutine(BossData bossData, WaveData waveData)
	{
		var endAction = StartWarpSpeedChange(bossData, waveData);
		var enemy = bossData.Boss;

		bossData.IsInEvent = false;
		if (enemy == null)
		{
			endAction();
			yield break;
		}

		enemy.SetVisible(false);
		yield return null;
		if (enemy == null)
		{
			endAction();
			yield break;
		}

		enemy.HitHint.IsVisible = false;

		var pos = enemy.transform.position;
		pos.z += 0.3f;
		enemy.transform.position = pos;
		var characterRelativePos = Global.Instance.Character == null ? Vector3.zero : pos - Global.Instance.Character.Pos;
		Global.Instance.AllInteractiveObjects.Remove(enemy);

		enemy.SetAnimation(Unit.MainAnimationState.Idle);
		enemy.enabled = false;

		Enemy.ScanForNextEnemy();

		var freeTime = 0f;
		while (freeTime < 0.7f)
		{
			// Any unspawned enemy, shooter, other enemy or projectile resets the timer. The boss
			// returns only after 0.7 s of continuous quiet, measured in character delta time.
			if (!EnemySpawner.Instance.IsAllEnemiesSpawned || Global.Instance.Shooters.Count > 0 || Global.Instance.AllInteractiveObjects.Any(obj => obj != enemy && (obj is Enemy || obj is Projectile)))
			{
				freeTime = 0f;
			}
			else
			{
				freeTime += TimeWarpContoller.Instance.CharacterDeltaTime;
			}

			if (Global.Instance.Character != null)
			{
				enemy.transform.position = Global.Instance.Character.Pos + characterRelativePos;
			}

			yield return null;
		}

		if (Global.Instance.Character != null)
		{
			enemy.transform.position = Global.Instance.Character.Pos + characterRelativePos;
		}

		if (enemy == null)
		{
			endAction();
			yield break;
		}

		pos = enemy.transform.position;
		pos.z -= 0.3f;
		enemy.transform.position = pos;
		PlaySmoke(enemy, enemy.transform.position);
		var targetTime = EnemySpawner.Instance.CurrentTime + 0.9f;
		while (EnemySpawner.Instance.CurrentTime < targetTime)
		{
			yield return null;
		}

		Global.Instance.AllInteractiveObjects.Add(enemy);

		enemy.enabled = true;
		enemy.SetVisible(true);

		Enemy.ScanForNextEnemy();

		enemy.HitHint.IsVisible = true;

		endAction();
	}

	/// <summary>
	/// If ColorFromProfiles is set, colouring is allowed with no specific colour. The second
	/// tracked boss, or the entry being spawned when it is second, gets SecondBossColor. Otherwise
	/// colouring is allowed only for enemies that are not tracked bosses, and only outside a spawn.
	/// For example, the first boss yields index 0 and returns false.
	/// </summary>
	public bool AllowColorize(Enemy enemy, out bool useSpecificColor, out Color specificColor)
	{
		useSpecificColor = false;
		specificColor = new Color();

		if (Profile.ColorFromProfiles)
		{
			return true;
		}

		var myBossIndex = _bosses.FindIndex(bd => bd.Boss == enemy || bd == _spawningBossData);
		if (myBossIndex == 1)
		{
			useSpecificColor = true;
			specificColor = Profile.SecondBossColor;
			return true;
		}

		return _spawningBossData == null && myBossIndex == -1;
	}
}
