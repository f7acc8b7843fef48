/*
 * Leaves a trail of blood particle emitters behind a moving corpse. The emitters come from one
 * static ring of twenty pre-made instances that all spawners share. Init builds that ring from the
 * combat profile's blood particle, tinted for the current weapon mode, and StaticUpdate has to be
 * called regularly to sync playback speed with time warp and hide expired drops. Each spawner
 * rolls in Start whether to run at all. While running, SpawnParticles places emitters along the
 * path moved since the last frame at a randomly varying density, and the spawner stops after 0.3
 * seconds with no emission.
 */
using System.Collections.Generic;
using UnityEngine;

public class FXBloodSpawner : MonoBehaviour
{
    /// <summary>
    /// One pooled emitter; Timer holds the absolute particle time after which it is hidden.
    /// </summary>
    private class ParticleContainer
    {
        public GameObject Particle;
        public ParticleSystem ParticleSystem;
        public float Timer;
        public float StartLifetime;

    }

    [Tooltip("минимальное количество созданных эмитеров за каждый юнити-метр, который пролетел труп")]
    public float MinEmittersPerUnitTraveled = 1f;

    [Tooltip("максимальное количество созданных эмитеров за каждый юнити-метр, который пролетел труп")]
    public float MaxEmittersPerUnitTraveled = 5f;

    [Tooltip("скорость сдвигания оставших партиклов, чтобы небыло лесинки")]
    public float EmittersMoveSpeed = 1f;

    [Tooltip("вероятность того, что система будет создавать партиклы")]
    public float SpawnProbability = 0.5f;

    [Tooltip(" время через которое пересчитывается количество испускаемых партиклов на метр")]
    public float RandomRecomputionInterval = 0.15f;

    [Tooltip("количество партиклов, при испускании которого пересчитывается количество испускаемых партиклов на метр")]
    public int EmittedParticlesToRecomputeRandom = 15;

    private Vector3 _lastSpawnPos;
    private Quaternion _lastSpawnRotation;
    /// <summary>
    /// Shared ring: GetParticle takes from the front and puts it back at the end, so the oldest
    /// drop is reused first. Null until Init runs and again after ClearAll.
    /// </summary>
    private static Queue<ParticleContainer> _particles;

    private const int EmitMax = 15;
    private const int MaxBloodDrops = 20;
    private float _randomRecomputionTimer = 0;
    private float _emittersPerUnitTraveled = 0;
    private int _currentEmittedParticles = 0;
    private float _timeFromLastSpawn = 0;
    private bool _stop = false;

    private const float MaxTimeFromLastSpawn = 0.3f;

    private readonly List<GameObject> _delayedEnableObjects = new List<GameObject>();
    private bool _isAwaitingReset;

    /// <summary>
    /// The prefab color used outside weapon mode, which OnGameModeChanged reapplies when no mode is
    /// active.
    /// </summary>
    public static Color NormalBloodColor;

    private void Start()
    {
        // The roll happens once: a spawner stops with probability 1 - SpawnProbability, or always
        // while any CriticalDeathBuff exists. A later re-enable runs Reset, which clears _stop.
        if (SpawnProbability < Random.value || AbstractBuff.AllBuffs.Exists(b=>b is CriticalDeathBuff))
        {
            _stop = true;
            _isAwaitingReset = false;
            return;
        }
        _isAwaitingReset = true;
    }

    private void Update()
    {
        if (_isAwaitingReset)
        {
            Reset();
            _isAwaitingReset = false;
        }

        if (_stop)
            return;

        // Drops that GetParticle had to switch off on an earlier frame are turned back on here, at
        // their new pose.
        foreach (var delayedEnableObject in _delayedEnableObjects)
            if (delayedEnableObject != null)
                delayedEnableObject.SetActive(true);
        _delayedEnableObjects.Clear();

        // No spawning while particle time is frozen.
        if (TimeWarpContoller.Instance.ParticleDeltaTime > 0)
            SpawnParticles();
    }

    public static void StaticUpdate()
    {
        CheckForFinishedParticles();
    }

    private void OnEnable()
    {
        _isAwaitingReset = true;
    }

    public static void Init()
    {
        ClearAll();
        // Works on a temporary copy so that the asset keeps its color; the copy is destroyed once
        // the ring is built.
        var prefab = Object.Instantiate(Global.Instance.CommonCombatSceneProfile.BloodParticle);
        var ps = prefab.transform.GetComponent<ParticleSystem>();
        // NormalBloodColor is updated only when the prefab's color differs from the weapon-mode
        // color.
        if (ps != null)
            if (WeaponMode.Instance == null || ps.startColor != WeaponMode.Instance.Profile.BloodColor)
                NormalBloodColor = ps.startColor;
        var isModeInitialized = WeaponMode.Instance != null;
        if (isModeInitialized)
        {
            if (ps != null)
                ps.startColor = WeaponMode.Instance.Profile.BloodColor;
            var innerPS = prefab.transform.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in innerPS)
                p.startColor = WeaponMode.Instance.Profile.BloodColor;
        }

        // создаём сначала один раз зараннее MaxBloodDrops для будущего использования
        _particles = new Queue<ParticleContainer>(MaxBloodDrops);
        for (int i = 0; i < MaxBloodDrops; ++i)
        {
            // Created below the scene and kept inactive until GetParticle places them.
            var temp = AllocParticle(new Vector3(0f, -10f, 0f), Quaternion.identity, prefab);
            _particles.Enqueue(temp);
            temp.Particle.SetActive(false);
        }

        Object.Destroy(prefab);
    }

    public static void OnGameModeChanged()
    {
        if (_particles == null)
            return;
        var color = WeaponMode.Instance != null ? WeaponMode.Instance.Profile.BloodColor : NormalBloodColor;
        foreach (var particle in _particles)
            if (particle.ParticleSystem != null)
                particle.ParticleSystem.startColor = color;
    }

    public static void ClearAll()
    {
        _particles = null;
    }

    public static void ResetParticles()
    {
        // Hides every pooled drop; Init must have run first.
        foreach (ParticleContainer containter in _particles)
            containter.Particle.SetActive(false);
    }

    private void Reset()
    {
        _lastSpawnRotation = transform.rotation;
        _lastSpawnPos = transform.position;
        _emittersPerUnitTraveled = Random.Range(MinEmittersPerUnitTraveled, MaxEmittersPerUnitTraveled);
        _timeFromLastSpawn = _randomRecomputionTimer = 0;
        _stop = false;
    }

    private void SpawnParticles()
    {
        Vector3 newPosition = transform.position;
        Quaternion newRotation = transform.rotation;

        // если объект будет удалены в этом кадре то больше 1 юнита трейсы драться будут с такой скоростью 
        //    тоже самое было бы с неактивами. если сделать чтобы при активации обновлялись значения то проблема будет только с удалением
        float deltaPos = ((_lastSpawnPos - newPosition).magnitude);
        // More than one unit of movement in a frame is treated as a jump: no trail is drawn, and
        // the origin moves to the current pose.
        if (deltaPos > 1)
        {
            deltaPos = 0;
            _lastSpawnPos = newPosition;
            _lastSpawnRotation = newRotation;
        }

        _randomRecomputionTimer -= TimeWarpContoller.Instance.ParticleDeltaTime;
        // Density is rolled again every RandomRecomputionInterval seconds and after every
        // EmittedParticlesToRecomputeRandom emissions; a setting of zero turns that trigger off.
        if ((_randomRecomputionTimer <= 0) && !Mathf.Approximately(RandomRecomputionInterval, 0))
        {
            _emittersPerUnitTraveled = Random.Range(MinEmittersPerUnitTraveled, MaxEmittersPerUnitTraveled);
            _randomRecomputionTimer = RandomRecomputionInterval;
        }

        if ((_currentEmittedParticles >= EmittedParticlesToRecomputeRandom) && (EmittedParticlesToRecomputeRandom != 0))
        {
            _emittersPerUnitTraveled = Random.Range(MinEmittersPerUnitTraveled, MaxEmittersPerUnitTraveled);
            // Subtracting rather than zeroing carries the excess over: 17 emitted with a limit of
            // 15 leaves 2.
            _currentEmittedParticles -= EmittedParticlesToRecomputeRandom;
        }

        // Example: moving 0.6 units at density 5 rounds to 3 drops; at most 15 are emitted per
        // frame.
        int count = Mathf.Min(EmitMax, Mathf.RoundToInt(deltaPos * _emittersPerUnitTraveled));
        _currentEmittedParticles += count;
        Vector3 direction = transform.TransformDirection(new Vector3(0, 0, 1));

        float lerpMult = 1f / (count + 1f);

        // With 3 drops lerpMult is 0.25, so the drops sit at a quarter, a half and three quarters
        // of the path.
        Vector3 movementDir = (newPosition - _lastSpawnPos) * lerpMult;

        float deltaTime = TimeWarpContoller.Instance.ParticleDeltaTime * lerpMult;
        for (int i = 1; i <= count; i++)
        {
            // Earlier drops get a larger push along the local forward axis, (count - i + 1) shares
            // of the frame time at EmittersMoveSpeed, as if they had been emitted sooner.
            Vector3 particlePosition = movementDir * i +
                                       _lastSpawnPos +
                                       direction * (EmittersMoveSpeed * deltaTime * (count - i + 1));
            Quaternion particleRotation = Quaternion.Lerp(_lastSpawnRotation, newRotation, i * lerpMult);

            var container = GetParticle(particlePosition, particleRotation);
            container.Timer = container.StartLifetime + TimeWarpContoller.Instance.ParticleTime;
            _timeFromLastSpawn = 0;
        }

        _timeFromLastSpawn += TimeWarpContoller.Instance.ParticleDeltaTime;

        // Stopping lasts until Reset runs after the next enable.
        if (_timeFromLastSpawn >= MaxTimeFromLastSpawn)
            _stop = true;

        // The next frame starts from the last drop's point. With count 0, lerpMult is 1 and
        // movementDir is the whole movement, so the origin stays put and small movements add up
        // over frames until they yield a drop.
        _lastSpawnPos = newPosition - movementDir;

        // The rotation advances by the same fraction as the position: three quarters for 3 drops
        // and none for 0.
        _lastSpawnRotation = Quaternion.Lerp(_lastSpawnRotation, newRotation, count * lerpMult);
    }

    private static void CheckForFinishedParticles()
    {
        foreach (ParticleContainer container in _particles)
        {
            // Playback speed is synced for every drop, active or not.
            container.ParticleSystem.playbackSpeed = TimeWarpContoller.Instance.ParticleTimeWarpFactor;

            // чекаем кровь
            if (!container.Particle.activeSelf)
                continue;
            if (container.Timer < TimeWarpContoller.Instance.ParticleTime)
                container.Particle.SetActive(false);
        }
    }

    private ParticleContainer GetParticle(Vector3 position, Quaternion rotation)
    {
        var particleContainer = _particles.Dequeue();
        _particles.Enqueue(particleContainer);

        particleContainer.Particle.transform.position = position;
        particleContainer.Particle.transform.rotation = rotation;

        // An active drop is switched off for the rest of this frame and is enabled again on this
        // spawner's next Update.
        if (particleContainer.Particle.activeSelf)
        {
            particleContainer.Particle.SetActive(false);
            _delayedEnableObjects.Add(particleContainer.Particle);
        }
        else
            particleContainer.Particle.SetActive(true);

        return particleContainer;
    }

    private static ParticleContainer AllocParticle(Vector3 position, Quaternion rotation, GameObject prefab)
    {
        GameObject particle = Instantiate(prefab, position, rotation);
        particle.transform.parent = Global.Instance.BloodContainer;
        var particleSys = particle.transform.GetComponent<ParticleSystem>();
        ParticleContainer newContainer = new ParticleContainer
        {
            Particle = particle,
            ParticleSystem = particle.GetComponent<ParticleSystem>(),
            StartLifetime = particleSys != null ? particleSys.duration : 2f
        };
        return newContainer;
    }
}
