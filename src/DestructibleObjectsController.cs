using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the props that are on the field and drops new ones as the PropsSpawnProfile says: after
/// ProspFirstSpawnDelay the StartCount first props, PropsFirstSpawnInterval apart, then one every
/// NextObjectTimer seconds. A prop lands on a random side of the character, between the profile's
/// distances, and only where the ground is free.
/// </summary>
public class DestructibleObjectsController : MonoBehaviour
{
    private const int SpawnAttempts = 5;

    public static DestructibleObjectsController Instance { get; private set; }

    public HashSet<DestructibleObject> AllDestructibleObjects { get; private set; }

    private PropsSpawnProfile _profile;
    private int _startObjectsLeft;
    private float _spawnTimer;

    private CommonCombatSceneProfile CommonProfile
    {
        get
        {
            if (Global.Instance != null && Global.Instance.CommonCombatSceneProfile != null)
            {
                return Global.Instance.CommonCombatSceneProfile;
            }

            return InGameData.Instance != null ? InGameData.Instance.CommonCombatSceneProfile : null;
        }
    }

    private bool IsPaused
    {
        get
        {
            var global = Global.Instance;
            return global == null || global.GamePause || global.IsGameOver || global.IsLevelComplete
                || global.Character == null || global.Character.IsDead || CombatCamera.Instance == null;
        }
    }

    private void Awake()
    {
        Instance = this;
        AllDestructibleObjects = new HashSet<DestructibleObject>();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Update()
    {
        if (_profile == null || IsPaused)
        {
            return;
        }

        _spawnTimer -= TimeWarpContoller.Instance.EnemyDeltaTime;
        if (_spawnTimer > 0f)
        {
            return;
        }

        if (_startObjectsLeft > 0)
        {
            _startObjectsLeft--;
            _spawnTimer = _startObjectsLeft > 0 && CommonProfile != null ? CommonProfile.PropsFirstSpawnInterval : _profile.NextObjectTimer;
            SpawnObject();
        }
        else if (_profile.NextObjectTimer > 0f)
        {
            _spawnTimer = _profile.NextObjectTimer;
            SpawnObject();
        }
        else
        {
            _spawnTimer = float.MaxValue;
        }
    }

    /// <summary>
    /// Props of a new stage or level follow this profile; the count starts again with its first
    /// props.
    /// </summary>
    public void SetProfile(PropsSpawnProfile profile)
    {
        _profile = profile;
        StartSpawning();
    }

    /// <summary>
    /// Clears the field and starts dropping props again, as on a level restart.
    /// </summary>
    public void Reset()
    {
        foreach (var destructibleObject in AllDestructibleObjects.ToList())
        {
            if (destructibleObject != null)
            {
                destructibleObject.CallDestroy();
            }
        }

        AllDestructibleObjects.Clear();
        StartSpawning();
    }

    /// <summary>
    /// A crashed prop leaves the field at once, though its object goes back to the pool later.
    /// </summary>
    public void DestructibleObjectCrashed(DestructibleObject destructibleObject)
    {
        AllDestructibleObjects.Remove(destructibleObject);
    }

    private void StartSpawning()
    {
        _startObjectsLeft = _profile == null ? 0 : _profile.StartCount;
        _spawnTimer = CommonProfile != null ? CommonProfile.ProspFirstSpawnDelay : 0f;
        if (_startObjectsLeft == 0 && _profile != null)
        {
            _spawnTimer = _profile.NextObjectTimer;
        }
    }

    private void SpawnObject()
    {
        var prefabs = _profile.Prefabs == null ? new List<GameObject>() : _profile.Prefabs.Where(p => p != null).ToList();
        if (prefabs.Count == 0)
        {
            return;
        }

        var prefab = prefabs[Random.Range(0, prefabs.Count)];
        var halfSceneWidth = CombatCamera.Instance.SceneWidth / 2f;
        var characterX = Global.Instance.Character.Pos.x;
        for (var i = 0; i < SpawnAttempts; i++)
        {
            var distance = Random.Range(_profile.MinCharacterDistance, _profile.MaxCharacterDistance) * halfSceneWidth;
            var side = Random.Range(0, 2) == 0 ? -1f : 1f;
            var destructibleObject = DestructibleObject.Create(prefab, characterX + side * distance);
            if (destructibleObject.IsGroundFree())
            {
                return;
            }

            // Taken back at once, so the next try does not see it on the ground.
            AllDestructibleObjects.Remove(destructibleObject);
            destructibleObject.CallDestroy();
        }
    }
}
