/*
 * Handles what an enemy's body leaves behind when it falls and dies: shadow, blood pool, dust and
 * the dissolve that removes the corpse. Animation events mark the fall and create the blood pool
 * and dust. Update drives the dissolve through the MaterialHandler's DissolvePower. For a dead or
 * unit-less body, Update also lets the moving ass transform crash destructible objects. A static
 * list tracks the corpses that are waiting to dissolve, and any beyond four are pushed into a fast
 * dissolve. OnEnable resets state for reuse, and PreDisable releases the effects once per enable.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

public class Body : MonoBehaviour, IObjectPoolElement
{
    private Unit _unit;

    private GameObject _dustPrefab = null;
    private GameObject _bloodPoolPrefab = null;
    private Transform _assTransform;
    private bool _isLyingOnGround;

    private Vector3 _oldPos;

    /// <summary>
    /// Shared by all bodies and ordered by when each death completed, so index 0 is the oldest
    /// corpse. Entries leave on a forced fast dissolve, on enable or in PreDisable.
    /// </summary>
    private static List<Body> _deadBodies = new List<Body>();

    private BloodPool _bloodPool;

    private FxController.ParticleSystemContainer _dustEffect = null;

    public bool EnableBloodPool = true;
    public bool EnableShadow = true;
    public bool EnableDust = true;
    public bool EnableCrashObjects = true;

    public float StartDissolveDelay = 1.0f;
    public float StartDissolveTime = 0.9f;

    private GameObject _shadowObj = null;
    private bool _isStarted;

    private int _dissolvePowerId;
    private float _deathTime;
    private Enemy _enemy;

    /// <summary>
    /// Cap on corpses waiting out their normal dissolve; each body beyond it pushes the oldest into
    /// a fast dissolve.
    /// </summary>
    private const int MaxDeadBodies = 4;
    private const float FastDissolveTime = 1f;

    private string _assPointName = "rig_ass";

    /// <summary>
    /// A body with no Unit counts as dead.
    /// </summary>
    public bool IsDead => (_unit == null) || _unit.IsDead;

    /// <summary>
    /// Falls back to the body's own position when no ass transform was found.
    /// </summary>
    private Vector3 AssPos => _assTransform != null ? _assTransform.position : Pos;

    private Vector3 Pos => transform.position;

    private bool IsVisible => _unit == null || _unit.IsVisible;

    void Awake()
    {
        _dissolvePowerId = Shader.PropertyToID("_DissolvePower");
        _unit = GetComponent<Unit>();
        _enemy = _unit as Enemy;
        // The child name comes from the first Ass entry in the point map; First throws if the
        // profile has none.
        _assPointName = FxController.Profile.PointMap.First(p => p.PointType == FxEventMapProfile.FxPoint.Ass).PointName;
        // The unit's own ass transform takes precedence over a child found by name.
        _assTransform = _unit != null && _unit.AssTransform != null
            ? _unit.AssTransform
            : transform.FindChild(_assPointName);
        var dustReaction = FxController.Profile.Reactions.FirstOrDefault(r => r.EventType == FxEventMapProfile.FxEvent.EnemyFallDust);
        _dustPrefab = dustReaction == null ? null : dustReaction.Effects.FirstOrDefault();
        var bloodReaction = FxController.Profile.Reactions.FirstOrDefault(r => r.EventType == FxEventMapProfile.FxEvent.BloodPool);
        _bloodPoolPrefab = bloodReaction == null ? null : bloodReaction.Effects.FirstOrDefault();
        _matHandler = GetComponent<MaterialHandler>();
        if (_matHandler == null)
        {
            _matHandler = gameObject.AddComponent<MaterialHandler>();
            _matHandler.ObjectType = CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.Enemy;
        }
    }

    private void Start()
    {
        _isStarted = true;
        // The first OnEnable returns early because Start has not run yet, so it is replayed here;
        // later re-enables run it directly.
        OnEnable();
    }

    bool _preDisabled = false;
    private bool _isDisappearFxPlayed;
    private float _dissolveDelay;
    private float _dissolveTime;
    private MaterialHandler _matHandler;

    private void OnEnable()
    {
        if (!_isStarted)
            return;

        // -1 is the same value UpdateDeath writes when a death begins.
        _matHandler.DissolvePower = -1;

        // A reused body must not stay in the corpse list from its previous life.
        _deadBodies.RemoveAll(t => t == this);
        // Zero means no death has been recorded; UpdateDeath tests for it.
        _deathTime = 0;

        _preDisabled = false;

        _dissolveDelay = StartDissolveDelay;
        _dissolveTime = StartDissolveTime;

        _isLyingOnGround = false;

        CreateShadow();

    }

    void Update()
    {
        UpdateDeath();

        // Only corpses and unit-less bodies can knock objects over.
        if (_unit == null || _unit.IsDead)
            CrashObjects();

        bool isVisible = IsVisible;

        // update других объектов в зависимости от видимости
        if (_shadowObj != null)
            _shadowObj.SetActive(isVisible);

        if (_bloodPool != null)
            _bloodPool.gameObject.SetActive(isVisible);

        if (_dustEffect != null && !isVisible)
        {
            FxController.Instance.RemoveFx(_dustEffect, true);
            _dustEffect = null;
        }
    }

    void UpdateDeath()
    {
        // A boss corpse is left untouched while the boss mode's level objectives are incomplete.
        if (_enemy != null && _enemy.Type == Unit.UnitType.Boss)
        {
            var bossMode = (GameModeController.Instance.CurrentGameMode as BossMode);
            if (bossMode != null && !bossMode.IsLevelObjectivesComplete)
                return;
        }

        float particleTime = TimeWarpContoller.Instance.ParticleTime;
        if (_deathTime == 0 && _enemy != null && _enemy.IsDeathComplete)
        {
            // The delay and the fade each take half the enemy's destroy timer: a DestroyTimer of 4
            // waits 2 seconds, then dissolves over 2 seconds.
            _dissolveDelay = _dissolveTime = _enemy.DestroyTimer / 2;
            _matHandler.DissolvePower = -1;

            _deathTime = particleTime;

            // добавляем в коллекцию
            _deadBodies.AddUnique(this);

            // смотрим, если в коллекции больше MaxDeadBodies трупов, растворяем самого старого
            while (_deadBodies.Count > MaxDeadBodies)
            {
                // берём самый старый
                Body oldBody = _deadBodies[0];

                // запускаем его растворение с того момента, как он должен быть растворён по таймеру
                float a = Mathf.Clamp01((particleTime - oldBody._deathTime - oldBody._dissolveDelay) / oldBody._dissolveTime);

                oldBody._dissolveDelay = 0;
                // Back-dating the death time keeps the fade continuous: with a = 0.5 the body
                // resumes half dissolved and finishes within the remaining half second of the new
                // one-second fade.
                oldBody._deathTime = particleTime - a * FastDissolveTime;
                oldBody._dissolveTime = FastDissolveTime;
                oldBody.TryStartDisappearEffect();

                // удаляем его из коллекции
                _deadBodies.RemoveAt(0);
            }
        }

        float timer = particleTime - _deathTime;

        if (_deathTime > 0 && timer > _dissolveDelay)
        {
            // Ramps from 0 to 1: with a delay of 2, a fade of 2 and a timer of 3, a is 0.5.
            float a = Mathf.Clamp01((timer - _dissolveDelay) / _dissolveTime);
            
            _matHandler.DissolvePower = a;

            // The blood pool and shadow are released on the first dissolving frame, and the fields
            // are cleared so this happens only once.
            if (_bloodPool != null)
            {
                _bloodPool.Disappear();
                _bloodPool = null;
            }

            if (_shadowObj != null)
            {
                _shadowObj.GetComponent<Shadow>().Free();
                _shadowObj = null;
            }

            TryStartDisappearEffect();
        }
    }

    public void PrefabChanged()
    {
        _assTransform = _unit != null ? _unit.AssTransform : transform.FindChild(_assPointName);
        CreateShadow();
    }

    /// <summary>
    /// Fires EnemyDisappear at most once per enable; PreDisable clears the flag. Bodies without an
    /// Enemy never fire it.
    /// </summary>
    void TryStartDisappearEffect()
    {
        if (!_isDisappearFxPlayed && _enemy != null)
        {
            _isDisappearFxPlayed = true;
            _enemy.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.EnemyDisappear);
        }
    }

    private void CreateBloodPool()
    {
        // Skipped when disabled, when the profile has no blood reaction, or when only important
        // particles may spawn.
        if (!EnableBloodPool || _bloodPoolPrefab == null || FxController.Instance.SpawnImportantParticlesOnly)
            return;
        // Free unlinks the old pool from this body, which makes that pool's own Update start its
        // fade.
        if (_bloodPool != null)
            _bloodPool.Free();
        _bloodPool = ObjectPool.GetObject<BloodPool>(Global.Instance.BloodContainer, _bloodPoolPrefab).GetComponent<BloodPool>();
        // Placed under the ass point horizontally but at the body's own height.
        _bloodPool.transform.position = AssPos.WithY(Pos.y);
        _bloodPool.Init(this);
    }

    private void CreateShadow()
    {
        if (!EnableShadow)
            return;
        if (_shadowObj != null)
            _shadowObj.GetComponent<Shadow>().Free();
        // The shadow follows the ass transform when there is one, otherwise the body root.
        _shadowObj = ShadowMap.Instance.SetShadow(_assTransform == null ? transform : _assTransform);
    }

    void CrashObjects()
    {
        if (!EnableCrashObjects || !IsVisible || _assTransform == null)
            return;
        Vector3 newPos = _assTransform.position;
        Vector3 movement = newPos - _oldPos;
        // Squared displacement divided by frame time, so the value grows with the square of the
        // distance moved.
        float speed = movement.sqrMagnitude / TimeWarpContoller.Instance.ParticleDeltaTime;
        // Stored before the early returns, so the next frame measures from here.
        _oldPos = newPos;
        float speedTresshold = 0.040000003f;

        // если до этого валялись на земле - то не проверяем
        if (speed < speedTresshold || _isLyingOnGround)
            return;

        // Only an object found at the ass point that is on screen gets crashed.
        DestructibleObject dObj = DestructibleObject.CheckPoint(_assTransform.position);
        if (dObj == null || !dObj.IsOnScreen)
            return;
        // Side is taken from the horizontal direction of movement.
        dObj.Crash(movement.x > 0 ? UnitBase.Side.Right : UnitBase.Side.Left);
    }

    void CreateDust()
    {
        if (!EnableDust)
            return;
        // The Damage sound plays even when no dust prefab is configured.
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Damage, 3);
        if (_dustPrefab != null)
            _dustEffect = FxController.Instance.StartEffect(new FxMap.EffectAndTransformInfo
            {
                EffectPrefab = _dustPrefab,
                EffectTransform = _assTransform == null ? transform : _assTransform
            });
    }

    public void PreDisable()
    {
        // OnDisable and OnStoringInPool both call this; the flag, cleared in OnEnable, turns any
        // second call into a no-op.
        if (_preDisabled)
            return;
        _preDisabled = true;
        if (_dustEffect != null && FxController.Instance != null)
            FxController.Instance.RemoveFx(_dustEffect, true);
        // The blood pool is not freed here; its own Update sees that this body is inactive and
        // starts the fade.
        _bloodPool = null;
        if (_shadowObj != null)
        {
            _shadowObj.GetComponent<Shadow>().Free();
            _shadowObj = null;
        }
        _deadBodies.RemoveAll(t => t == this);
        _isDisappearFxPlayed = false;
    }

    private void OnDisable()
    {
        // Nothing is released when Global.Instance is null.
        if (Global.Instance == null)
            return;
        PreDisable();
    }

    // вызывается аниматором при падении юнита, также аниматором вызывается при поднятии
    private void AnimationFallOnGround()
    {
        // True only when _enemy was assigned but its Unity object has since been destroyed,
        // because UnityEngine.Object overloads ==; the death clock then starts at the fall.
        if (!ReferenceEquals(_enemy, null) && _enemy == null)
        {
            _matHandler.DissolvePower = -1;
            _deathTime = TimeWarpContoller.Instance.ParticleTime;
        }
        _isLyingOnGround = true;
        CreateBloodPool();
    }

    // вызывается аниматором спустя некоторое время после падения
    void AnimationDust()
    {
        // Also marks the body as grounded, so CrashObjects stops checking for hits.
        _isLyingOnGround = true;
        CreateDust();
    }

    public void OnStoringInPool()
    {
        PreDisable();
    }

    public void OnGrabbedFromPool()
    {
    }

    public void OnUninitializedObjectCreated()
    {
    }
}
