/*
 * Pools and drives particle effects spawned from prefabs, with every pool keyed by the prefab's
 * instance ID. StartEffect takes a container from that prefab's available list or instantiates a
 * new one, gives it a lifetime timer and records it in the used set. LateUpdate then ticks every
 * used container each frame, counts its timer down in time-warped seconds and hands expired ones
 * to RemoveFx. RemoveFx either frees a container at once or fades it out in a coroutine before it
 * returns to the available list. Start pre-warms the pools from saved usage statistics, and Trim
 * destroys spare pooled effects above those sizes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;


public class FxController : MonoBehaviour
{
    /// <summary>
    /// Loaded from Resources in Awake when nothing has assigned it yet; SpawnImportantParticlesOnly
    /// reads its FPS threshold.
    /// </summary>
    public static FxEventMapProfile Profile;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points at this component.
    /// </summary>
    public static FxController Instance { get; private set; }


    /// <summary>
    /// Pooled wrapper around one instantiated effect and its source prefab. Init snapshots the
    /// child particle systems and animators, and Reset restores them before each reuse.
    /// </summary>
    public class ParticleSystemContainer
    {
        /// <summary>
        /// A 180 degree turn about the Y axis, applied when the parent's root has a negative Z
        /// scale.
        /// </summary>
        public static readonly Quaternion MirrorQuaternion = Quaternion.AngleAxis(180f, new Vector3(0f, 1f, 0f));
        /// <summary>
        /// For containers built by GetParticleSystemContainer, Init runs before StartEffect assigns
        /// Timer, so _startTimer is 0 and this equals -Timer. An effect with 0.5 s left scores -0.5
        /// and beats one with 1.5 s left (-1.5) as LateUpdate's eviction candidate.
        /// </summary>
        public float ElapsedTime
        {
            get { return _startTimer - Timer; }
        }

        public GameObject Effect;
        public GameObject EffectPrefab;
        /// <summary>
        /// Remaining seconds, counted down in LateUpdate with the delta time of WarpTarget; the
        /// container is freed once it drops below 0.
        /// </summary>
        public float Timer;
        /// <summary>
        /// Above 0.001, RemoveFx fades the effect out over this many seconds instead of freeing it
        /// at once.
        /// </summary>
        public float SoftRemoveTimer;
        public ISceneObject Parent;
        public Transform ParentTransform;
        /// <summary>
        /// LateUpdate skips the countdown for these containers but still counts them toward
        /// _particlesCount, and never picks them for eviction.
        /// </summary>
        public bool Unlimited; // если установить в true, то эффект живет всегда.
        public TimeWarp.WarpTarget WarpTarget;
        /// <summary>
        /// StartEffect drops non-important requests while FPS is low, and LateUpdate only evicts
        /// non-important containers.
        /// </summary>
        public bool Important; // установить в true для важных эффектов

        public bool UseTransformInherition;
        public bool InheritPosition;
        public bool InheritRotation;
        public bool OnlyMirrorRotation;
        public bool KeepPrefabRotation;
        /// <summary>
        /// Inheritance runs while this is not negative; a value of 0 still follows the parent for
        /// one frame before going negative.
        /// </summary>
        public float InheritionTimer;
        /// <summary>
        /// When set, it replaces the built-in position and rotation following in UpdateInherition.
        /// </summary>
        public Action<ParticleSystemContainer> CustomInheritAction;

        private float _startTimer;
        private float _startInheritionTimer;
        private bool _startUnlimited;

        private List<ParticleSystem> _allPartileSystems = new List<ParticleSystem>();

        private List<Animator> _allAnimators = new List<Animator>();

        /// <summary>
        /// Parallel to _allPartileSystems by index: the emission state and start lifetime captured
        /// in Init, which Reset writes back.
        /// </summary>
        private List<bool> _particleSystemsEnableEmission = new List<bool>();

        private List<float> _particleSystemsStartLifetime = new List<float>();

        /// <summary>
        /// One-time snap to the parent at spawn. It only acts when UseTransformInherition is set,
        /// which only the EffectAndTransformInfo overload of StartEffect does.
        /// </summary>
        public void ApplyInherition()
        {
            if (ParentTransform == null || !UseTransformInherition)
            {
                return;
            }
            Effect.transform.position = ParentTransform.transform.position;

            if (!KeepPrefabRotation)
            {
                Effect.transform.rotation = ParentTransform.transform.rotation;
            }

            // If KeepPrefabRotation is false, the copied parent rotation is mirrored for a flipped
            // parent. If it is true, the prefab rotation is kept, and it is mirrored only when
            // OnlyMirrorRotation is also set.
            if (!KeepPrefabRotation || OnlyMirrorRotation)
            {
                if (ParentTransform.root.localScale.z < 0)
                {
                    Effect.transform.rotation = MirrorQuaternion * Effect.transform.rotation;
                }
            }
        }

        /// <summary>
        /// Returns the container to its Init snapshot before reuse. This also undoes the emission
        /// and lifetime changes that SoftStopSystem made during a soft removal.
        /// </summary>
        public void Reset()
        {
            Timer = _startTimer;
            Parent = null;
            ParentTransform = null;
            CustomInheritAction = null;
            InheritionTimer = _startInheritionTimer;
            Unlimited = _startUnlimited;
            for (int i = 0; i < _allPartileSystems.Count; i++)
            {
                _allPartileSystems[i].enableEmission = _particleSystemsEnableEmission[i];
                _allPartileSystems[i].startLifetime = _particleSystemsStartLifetime[i];
            }
        }

        /// <summary>
        /// Meant to run once per container, because the snapshot lists are appended to. With no
        /// Effect, every list stays empty.
        /// </summary>
        public void Init()
        {
            if (Effect == null)
            {
                return;
            }
            _allPartileSystems = Effect.transform.GetComponentsInChildren<ParticleSystem>(true).ToList();
            _allAnimators = Effect.transform.GetComponentsInChildren<Animator>(true).ToList();
            foreach (ParticleSystem ps in _allPartileSystems)
            {
                _particleSystemsEnableEmission.Add(ps.enableEmission);
                _particleSystemsStartLifetime.Add(ps.startLifetime);
            }
            _startInheritionTimer = InheritionTimer;
            _startTimer = Timer;
            _startUnlimited = Unlimited;
        }

        /// <summary>
        /// Called by LateUpdate for each used container, applying playback speed before transform
        /// following.
        /// </summary>
        public void Update()
        {
            UpdateTimeWarp();
            UpdateInherition();
        }

        private void UpdateInherition()
        {
            if (InheritionTimer < 0f || ParentTransform == null || Effect == null)
            {
                return;
            }

            var g = Global.Instance;
            // While the game is paused the factor is 0, so the inheritance window is frozen but
            // the effect keeps following its parent.
            var warpFactor = g.GamePause ? 0f : TimeWarpContoller.Instance.ParticleTimeWarpFactor;
            InheritionTimer -= Time.deltaTime * warpFactor;

            if (CustomInheritAction != null)
            {
                CustomInheritAction(this);
                return;
            }

            if (InheritPosition)
            {
                Effect.transform.position = ParentTransform.position;
            }

            if (InheritRotation)
            {
                Effect.transform.rotation = ParentTransform.rotation;
                if (ParentTransform.root.localScale.z < 0)
                {
                    Effect.transform.rotation = MirrorQuaternion * Effect.transform.rotation;
                }
            }
        }

        /// <summary>
        /// Picks the warp factor for WarpTarget; any other target keeps 1, and a game pause forces
        /// 0. The factor is applied to every captured particle system and animator.
        /// </summary>
        private void UpdateTimeWarp()
        {
            var g = Global.Instance;
            var warpFactor = 1f;
            if (WarpTarget == TimeWarp.WarpTarget.Effects)
            {
                warpFactor = TimeWarpContoller.Instance.ParticleTimeWarpFactor;
            }
            if (WarpTarget == TimeWarp.WarpTarget.Character)
            {
                warpFactor = TimeWarpContoller.Instance.CharacterTimeWarpFactor;
            }
            if (WarpTarget == TimeWarp.WarpTarget.Enemy)
            {
                warpFactor = TimeWarpContoller.Instance.EnemyTimeWarpFactor;
            }

            var warpFactorInteresting = g.GamePause ? 0f : warpFactor;

            for (int i = 0; i < _allPartileSystems.Count; i++)
            {
                var particles = _allPartileSystems[i];
                // Skips particle systems that have been destroyed since Init.
                if (particles != null)
                {
                    particles.playbackSpeed = warpFactorInteresting;
                }
            }

            for (int i = 0; i < _allAnimators.Count; i++)
            {
                _allAnimators[i].speed = warpFactorInteresting;
            }
        }
    }

    /// <summary>
    /// Particle budget, compared in LateUpdate against the count from the previous frame.
    /// </summary>
    public int MaxParticles = 15;
    private int _particlesCount;
    private bool _reportUsages;

    /// <summary>
    /// True when smoothed FPS is below the profile threshold. For example, a smoothDeltaTime of
    /// 0.04 gives 25 FPS, which is under a threshold of 30.
    /// </summary>
    public bool SpawnImportantParticlesOnly
    {
        get { return 1f / Time.smoothDeltaTime < Profile.ParticleCountOptimizationMaxFps; }
    }

    /// <summary>
    /// Active containers per prefab instance ID; a container must be in its set for RemoveFx to do
    /// anything.
    /// </summary>
    private readonly Dictionary<int, HashSet<ParticleSystemContainer>> _pscUsedPool = new Dictionary<int, HashSet<ParticleSystemContainer>>();
    /// <summary>
    /// Inactive containers per prefab, used as a stack from the end of the list.
    /// </summary>
    private readonly Dictionary<int, List<ParticleSystemContainer>> _pscAvailablePool = new Dictionary<int, List<ParticleSystemContainer>>();
    /// <summary>
    /// Expired containers are collected here, because RemoveFx changes the used sets that
    /// LateUpdate is still iterating.
    /// </summary>
    private readonly List<ParticleSystemContainer> _particlesToFree = new List<ParticleSystemContainer>();
    /// <summary>
    /// Per-prefab target pool size recorded during Start, which Trim keeps.
    /// </summary>
    private readonly Dictionary<int, int> _prefabIdToPoolSizeMap = new Dictionary<int, int>();


    private void Awake()
    {
        if (Profile == null)
        {
            Profile = Resources.Load<FxEventMapProfile>("DesignData/FxConfig/FxEventMapProfile");
        }
        Instance = this;
    }


    /// <summary>
    /// Pre-warms particle pools by spawning and immediately removing effects. The loop bound rounds
    /// AverageUsages up, capped at 10. For example, 2.5 gives i = 0, 1, 2, so three containers, and
    /// 3.0 also gives three. New containers have no SoftRemoveTimer, so RemoveFx frees them
    /// straight into the available list.
    /// </summary>
    private void Start()
    {
        _reportUsages = false;
        ObjectPoolUsageStatistics.TryLoad();
        var tempList = new List<ParticleSystemContainer>();
        var usageStats = ObjectPoolUsageStatistics.GetUsageStats();
        foreach (var u in usageStats)
        {
            if (u.PoolType != ObjectPoolUsageStatistics.PoolType.Particle)
            {
                continue;
            }
            var prefab = u.Prefab;
            if (prefab == null)
            {
                continue;
            }
            for (int i = 0; (i <= u.AverageUsages - 0.01f) && i < 10; i++)
            {
                var psc = StartEffect(prefab, null, new Vector3(0, 10, 0), prefab.transform.rotation);
                tempList.Add(psc);
            }
            _prefabIdToPoolSizeMap[prefab.GetInstanceID()] = tempList.Count;
            for (int i = 0; i < tempList.Count; i++)
            {
                RemoveFx(tempList[i]);
            }
            tempList.Clear();
        }
        _reportUsages = true;
    }


    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// The overcut flag uses the count from the previous frame, taken before it is reset and
    /// recounted here.
    /// </summary>
    private void LateUpdate()
    {
        var ovvercut = _particlesCount > MaxParticles;
        _particlesCount = 0;
        ParticleSystemContainer pscCandidateToRemove = null;
        foreach (var pool in _pscUsedPool)
        {
            foreach (var psc in pool.Value)
            {
                psc.Update();
                if (psc.Unlimited)
                {
                    _particlesCount++;
                    continue;
                }
                // Effects use particle delta time and Enemy uses enemy delta time; every other
                // target falls back to character delta time.
                var deltaTime = psc.WarpTarget == TimeWarp.WarpTarget.Effects ? TimeWarpContoller.Instance.ParticleDeltaTime : psc.WarpTarget == TimeWarp.WarpTarget.Enemy ? TimeWarpContoller.Instance.EnemyDeltaTime : TimeWarpContoller.Instance.CharacterDeltaTime;
                psc.Timer -= deltaTime;

                if (psc.Timer < 0)
                {
                    _particlesToFree.Add(psc);
                }
                else
                {
                    if (!psc.Important && ovvercut)
                    {
                        // Keeps the non-important container with the largest ElapsedTime.
                        if (pscCandidateToRemove == null || pscCandidateToRemove.ElapsedTime < psc.ElapsedTime)
                        {
                            pscCandidateToRemove = psc;
                        }
                    }
                    _particlesCount++;
                }
            }
        }
        // At most one container is evicted per frame, so an overshoot is worked off over several
        // frames.
        if (pscCandidateToRemove != null)
        {
            RemoveFx(pscCandidateToRemove);
            _particlesCount--;
        }
        foreach (var psc in _particlesToFree)
        {
            RemoveFx(psc);
        }
        _particlesToFree.Clear();
    }

    /// <summary>
    /// Stops emission and caps every live particle's remaining lifetime at the soft-remove time, so
    /// all particles die within that window. With a time of 0.5, a particle with 2 s left drops to
    /// 0.5, while one with 0.3 s left is unchanged.
    /// </summary>
    private void SoftStopSystem(ParticleSystemContainer particleSystemContainer)
    {
        var time = particleSystemContainer.SoftRemoveTimer;
        if (time > 0.001f)
        {
            var particles = particleSystemContainer.Effect.GetComponentsInChildren<ParticleSystem>(true);
            foreach (var particle in particles)
            {
                particle.startLifetime = time;
                particle.enableEmission = false;
                var p = new ParticleSystem.Particle[particle.particleCount];
                particle.GetParticles(p);
                for (int i = 0; i < p.Length; i++)
                {
                    if (p[i].remainingLifetime > time)
                    {
                        p[i].remainingLifetime = time;
                    }
                }
                particle.SetParticles(p, p.Length);
            }
        }
    }

    /// <summary>
    /// Removes every active effect immediately, skipping soft removal. The ToList copies are needed
    /// because RemoveFx mutates these sets. An error is logged if a set is not empty afterwards.
    /// </summary>
    public void Reset()
    {
        foreach (var hashSet in _pscUsedPool.Values.ToList())
        {
            foreach (var psc in hashSet.ToList())
            {
                RemoveFx(psc, false);
            }
            if (hashSet.Count != 0)
            {
                Debug.LogError("error in FxController.Reset");
            }
        }
        FXBloodSpawner.ResetParticles();
    }

    public ParticleSystemContainer StartEffect(GameObject prefab, ISceneObject parentObject = null, bool important = false)
    {
        return StartEffect(prefab, parentObject, null, null, important);
    }

    /// <summary>
    /// Returns null for a null prefab, or for a non-important effect while FPS is low. The lifetime
    /// is the duration plus the start lifetime of the first particle system found, for example 1 +
    /// 0.8 = 1.8 s, and 5 s if there is none.
    /// </summary>
    public ParticleSystemContainer StartEffect(GameObject prefab, ISceneObject parentObject, Vector3? position, Quaternion? rotation, bool important = false)
    {
        if (prefab == null || (!important && SpawnImportantParticlesOnly) )
        {
            return null;
        }
        var particleSystemContainer = GetParticleSystemContainer(prefab, position, rotation);
        if (particleSystemContainer == null)
        {
            return null;
        }
        var particleSystem = particleSystemContainer.Effect.transform.FindFirstComponent<ParticleSystem>();
        particleSystemContainer.Timer = particleSystem != null ? (particleSystem.duration + particleSystem.startLifetime) : 5f;
        particleSystemContainer.Parent = parentObject;
        particleSystemContainer.Important = important;
        return particleSystemContainer;
    }

    /// <summary>
    /// Requests the effect as non-important, records the parent transform and copies its position
    /// and rotation once.
    /// </summary>
    public ParticleSystemContainer StartEffect(GameObject prefab, Transform parentTransform, ISceneObject parentObject)
    {
        var psc = StartEffect(prefab, parentObject, false);
        if (psc == null || (!psc.Important && SpawnImportantParticlesOnly))
        {
            return null;
        }
        psc.ParentTransform = parentTransform;
        psc.Effect.transform.position = parentTransform.position;
        psc.Effect.transform.rotation = parentTransform.rotation;
        return psc;
    }

    /// <summary>
    /// Copies every inheritance, warp and lifetime setting from the info object, enables transform
    /// inheritance and snaps to the parent at once. Important is passed to StartEffect so the
    /// low-FPS filter respects it.
    /// </summary>
    public ParticleSystemContainer StartEffect(FxMap.EffectAndTransformInfo effectInfo, ISceneObject parentObject = null)
    {
        var psc = StartEffect(effectInfo.EffectPrefab, parentObject, effectInfo.Important);
        if (psc == null)
        {
            return null;
        }
        psc.ParentTransform = effectInfo.EffectTransform;
        psc.InheritPosition = effectInfo.InheritPosition;
        psc.InheritRotation = effectInfo.InheritRotation;
        psc.OnlyMirrorRotation = effectInfo.OnlyMirrorRotation;
        psc.InheritionTimer = effectInfo.InheritionDuration;
        psc.KeepPrefabRotation = effectInfo.KeepPrefabRotation;
        psc.CustomInheritAction = effectInfo.CustomInheritAction;
        psc.UseTransformInherition = true;
        psc.WarpTarget = effectInfo.WarpTarget;
        psc.SoftRemoveTimer = effectInfo.SoftRemoveTimer;
        psc.Important = effectInfo.Important;
        psc.Unlimited = effectInfo.Unlimited;
        psc.ApplyInherition();
        return psc;
    }

    /// <summary>
    /// All containers in a used set share one prefab, since the set is keyed by its ID, so the
    /// predicate is tested only on the first one.
    /// </summary>
    public void RemoveFxByPrefab(Func<GameObject, bool> prefabPredicate, bool allowSoftRemove = true)
    {
        foreach (var pool in _pscUsedPool)
        {
            if (pool.Value.Count != 0 && prefabPredicate(pool.Value.First().EffectPrefab))
            {
                foreach (var psc in pool.Value.ToList())
                {
                    RemoveFx(psc, allowSoftRemove);
                }
            }
        }
    }

    /// <summary>
    /// Null input is ignored, and a container that is not in its used set is left alone, so
    /// removing it twice is a no-op. It leaves the used set before freeing, so LateUpdate stops
    /// ticking it even during a soft fade.
    /// </summary>
    public void RemoveFx(ParticleSystemContainer particleSystemContainer, bool allowSoftRemove = true)
    {
        if (particleSystemContainer == null)
        {
            return;
        }
        if (particleSystemContainer.EffectPrefab == null)
        {
            Debug.LogError("particleSystemContainer.EffectPrefab == null for effect " + particleSystemContainer.Effect);
            return;
        }

        HashSet<ParticleSystemContainer> usedPool;
        if (!_pscUsedPool.TryGetValue(particleSystemContainer.EffectPrefab.GetInstanceID(), out usedPool))
        {
            Debug.LogError("fx pool element not found for effect " + particleSystemContainer.Effect);
            return;
        }
        if (!usedPool.Remove(particleSystemContainer))
        {
            return;
        }

        if (allowSoftRemove && particleSystemContainer.SoftRemoveTimer > 0.001f)
        {
            StartCoroutine(DelayedFreeParticleSystemContainer(particleSystemContainer));
        }
        else
        {
            FreeParticleSystemContainer(particleSystemContainer);
        }
    }

    /// <summary>
    /// Creates both pool entries on first use, which FreeParticleSystemContainer relies on when it
    /// indexes the available pool. Pooled entries whose effect was destroyed are discarded. A new
    /// instance gets the Dynamics render layer and the BloodContainer parent, and Init runs on it.
    /// A missing position defaults to (0, 10, 0) and a missing rotation to the prefab's rotation.
    /// </summary>
    private ParticleSystemContainer GetParticleSystemContainer(GameObject prefab, Vector3? position, Quaternion? rotation)
    {
        var id = prefab.GetInstanceID();
        List<ParticleSystemContainer> availablePool;
        if (!_pscAvailablePool.TryGetValue(id, out availablePool))
        {
            _pscAvailablePool[id] = availablePool = new List<ParticleSystemContainer>();
        }
        HashSet<ParticleSystemContainer> usedPool;
        if (!_pscUsedPool.TryGetValue(id, out usedPool))
        {
            _pscUsedPool[id] = usedPool = new HashSet<ParticleSystemContainer>();
        }
        ParticleSystemContainer result = null;

        while (availablePool.Count != 0)
        {
            result = availablePool[availablePool.Count - 1];
            availablePool.RemoveAt(availablePool.Count - 1);
            if (result.Effect != null)
            {
                result.Reset();
                result.Effect.SetActive(true);
                result.Effect.transform.position = position.HasValue ? position.Value : new Vector3(0, 10, 0);
                result.Effect.transform.rotation = rotation.HasValue ? rotation.Value : result.EffectPrefab.transform.rotation;
                break;
            }
            result = null;
        }
        
        if (result == null)
        {
            GameObject effect = Instantiate(prefab, !position.HasValue ? new Vector3(0, 10, 0) : position.Value, !rotation.HasValue ? prefab.transform.rotation : rotation.Value);
            effect.SetRendererLayerRecursive(LayerMask.NameToLayer("Dynamics"));
            result = new ParticleSystemContainer();
            result.Effect = effect;
            result.EffectPrefab = prefab;
            
            result.Effect.transform.parent = Global.Instance.BloodContainer;
            result.Effect.SetActive(true);
            result.Init();
        }
        usedPool.Add(result);
        return result;
    }

    /// <summary>
    /// Returns the container to the available pool deactivated, or destroys its effect when pooling
    /// is disabled. It does nothing while InGameData is absent.
    /// </summary>
    private void FreeParticleSystemContainer(ParticleSystemContainer psc)
    {
        if (InGameData.Instance == null)
        {
            return;
        }
        if (psc.EffectPrefab == null)
        {
            Debug.LogError("error in FreeParticleSystemContainer");
            return;
        }

        if (psc.Effect == null)
        {
            return;
        }

        if (FatalFight.GameSettings.DisablePooling)
        {
            Destroy(psc.Effect);
            return;
        }

        _pscAvailablePool[psc.EffectPrefab.GetInstanceID()].Add(psc);

        // Lets a Body component prepare before its GameObject is deactivated.
        var body = psc.Effect.GetComponent<Body>();
        if (body != null)
        {
            body.PreDisable();
        }

        psc.Unlimited = false;
        psc.Timer = 0f;
        psc.Effect.transform.parent = Global.Instance.BloodContainer;
        psc.Effect.SetActive(false);
    }


    /// <summary>
    /// Fades out the effect, waits SoftRemoveTimer seconds of particle-warped time one frame at a
    /// time, then frees the container.
    /// </summary>
    private IEnumerator DelayedFreeParticleSystemContainer(ParticleSystemContainer psc)
    {
        SoftStopSystem(psc);
        var timer = psc.SoftRemoveTimer;
        while (timer > 0)
        {
            timer -= TimeWarpContoller.Instance.ParticleDeltaTime;
            yield return null;
        }
        FreeParticleSystemContainer(psc);
    }

    private void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Destroys available containers so that available plus used matches the pool size recorded in
    /// Start. With a size of 3, 1 used and 5 available, cutLength is 5 - (6 - 3) = 2, so indices 4,
    /// 3 and 2 go and 2 remain. A prefab with no recorded size has a size of 0, which gives a
    /// cutLength of 0 or less and removes every available container.
    /// </summary>
    public void Trim()
    {
        foreach (var pool in _pscAvailablePool)
        {
            var available = pool.Value;
            if (available.Count == 0)
            {
                continue;
            }

            var id = pool.Key;
            var poolCount = 0;
            _prefabIdToPoolSizeMap.TryGetValue(id, out poolCount);

            HashSet<ParticleSystemContainer> used;
            _pscUsedPool.TryGetValue(id, out used);

            var totalCount = available.Count + (used == null ? 0 : used.Count);
            var cutLength = available.Count - (totalCount - poolCount);
            for (int i = available.Count - 1; i >= 0 && i >= cutLength; i--)
            {
                var psc = available[i];
                available.RemoveAt(i);
                if (used != null)
                {
                    used.Remove(psc);
                }
                Destroy(psc.Effect);
            }
        }
    }
}
