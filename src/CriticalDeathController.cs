using System;
using System.Linq;
using Extensions;
using ZentaRia.Utility;
using UniversalLib;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Контроллер смертей анимациями (критических и промежуточных).
/// </summary>
public class CriticalDeathController : MonoBehaviour
{
    /// <summary>
    /// Инстанс контроллера.
    /// </summary>
    public static CriticalDeathController Instance { get; private set; }

    /// <summary>
    /// Профайл класса.
    /// </summary>
    public CriticalDeathMapProfile Profile
    {
        get
        {
            // Falls back to the global map when no game mode is active or the mode's profile sets
            // no map of its own.
            var gameMode = GameModeController.Instance.CurrentGameMode;
            return gameMode == null || gameMode.BaseProfile.CriticalDeathMap == null ?
                Global.Instance.CriticalDeathMapProfile :
                gameMode.BaseProfile.CriticalDeathMap;
        }
    }

    /// <summary>
    /// Профайл бафа.
    /// </summary>
    private CriticalDeathBuffProfile _buffProfile;

    /// <summary>
    /// Враг, которому наносится удар.
    /// </summary>
    private Enemy _enemy;

    /// <summary>
    /// Следующий удар критичен.
    /// </summary>
    public bool NextHitCritical = false;

    /// <summary>
    /// Последняя смерть является критической.
    /// </summary>
    private bool _isLastDeathCritical;

    /// <summary>
    /// Префаб последнего эффекта смерти.
    /// </summary>
    private GameObject _lastDeathEffectPrefab;

    /// <summary>
    /// Персонаж.
    /// </summary>
    private MainCharacter _character;

    /// <summary>
    /// Сигнальная функция, вызываемая при создании объекта.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Сигнальная функция, вызываемая при инициализации объекта.
    /// </summary>
    private void Start()
    {
        _buffProfile = ScriptableObject.CreateInstance<CriticalDeathBuffProfile>();
        OnCharacterCreated();
    }
    
    /// <summary>
    /// Вызывается при создании и назначении нового персонажа игроку.
    /// </summary>
    public void OnCharacterCreated()
    {
        _character = Global.Instance.Character;
        // Unsubscribing first keeps a handler from being attached twice when this runs again for
        // the same character.
        _character.PreHitEnemyEvent -= OnCharacterAboutToHit;
        _character.OnSetAnimation -= OnSetAnimation;
        _character.PreHitEnemyEvent += OnCharacterAboutToHit;
        _character.OnSetAnimation += OnSetAnimation;
    }

    /// <summary>
    /// Можно ли проигрывать звук.
    /// </summary>
    /// <param name="unit">Объект, у которого проигрывается звук.</param>
    public bool AllowSound(Unit unit)
    {
        // A sound is muted only for the last victim or the character, and only while a critical
        // death is active whose effect prefab plays its own sound.
        return !_isLastDeathCritical ||
               (unit != _enemy && unit != _character) ||
               _lastDeathEffectPrefab == null ||
               _lastDeathEffectPrefab.GetComponent<StartSoundEvent>() == null;
    }

    /// <summary>
    /// Вызывается при установке анимации персонажу.
    /// </summary>
    private void OnSetAnimation()
    {
        // Only a hit animation on a tracked, non-boss-mode enemy with an action list can start a
        // finishing animation; any other animation clears the critical flag.
        if (_character.CurAnimationState != Unit.MainAnimationState.Hit ||
            GameModeController.Instance.CurrentGameMode is BossMode ||
            _enemy == null ||
            _enemy.Actions == null)
        {
            _isLastDeathCritical = false;
            return;
        }

        // Слишком усложнились бы настройки для бесконенчых анимаций
        var isKillingAction = _enemy.CurrentActionIdx == _enemy.Actions.Count - 1;
        // Any running buff that cannot run in parallel blocks a finishing animation, since two
        // could not play at once.
        var hasNonParallelBuff = AbstractBuff.AllBuffs.Exists(b => !b.CanBeParallellyExecuted);
        if (!isKillingAction || hasNonParallelBuff)
        {
            _isLastDeathCritical = false;
            return;
        }

        // Both rolls are taken before branching, so the critical roll always consumes and clears
        // NextHitCritical.
        var isCriticalDeath = IsCriticalDeath();
        var isIntermediateAnimation = IsIntermediateAnimation();
        if (!isCriticalDeath && !isIntermediateAnimation)
        {
            _isLastDeathCritical = false;
            return;
        }

        // Clears the previous pick so the profile does not carry a stale critical death into the
        // buff.
        _buffProfile.CriticalDeath = null;

        if (isCriticalDeath)
        {
            // A candidate must be enabled, match the enemy type, and list the character's current
            // animation; with no match the death stays ordinary.
            var availableCriticalDeaths = Profile.CriticalDeaths
                .Where( cd => cd.Enabled && cd.EnemyType == _enemy.Type &&
                              cd.CharacterAnimations.Exists(ha => (int) ha == _character.ExchangedAnimationType));
            var critDeathProfile = availableCriticalDeaths.RandomOrDefault();
            if (critDeathProfile != null)
            {
                _buffProfile.CriticalDeath = critDeathProfile;
                _buffProfile.Enemy = _enemy;
                _buffProfile.CreateBuff(_character.gameObject, null, true);
                // Remembered so AllowSound can mute this enemy's and the character's duplicate
                // sounds.
                _isLastDeathCritical = true;
                _lastDeathEffectPrefab = critDeathProfile.DeathEffectPrefab;
                _enemy.KilledByCriticalDeath = true;
                return;
            }
        }
    }

    /// <summary>
    /// Определяет, будет ли данная анимация критической.
    /// </summary>
    private bool IsCriticalDeath()
    {
        // True when exactly one on-screen enemy is still alive, which is the one being killed.
        var isLastOnScreenEnemy = Global.Instance.AllInteractiveObjects.OfType<Enemy>().Count(e => e.IsOnScreen && !e.IsDead) == 1;
        var lastEnemyCrit = isLastOnScreenEnemy && Random.value < Profile.LastEnemyCritChance;
        var lastSpawned = EnemySpawner.Instance.IsAllEnemiesSpawned && isLastOnScreenEnemy;
        var randomCrit = Random.value < Profile.RandomCritChance;
        var subbossCrit = _enemy.Type == Unit.UnitType.SubBoss && Random.value < Profile.SubbossCritChance;
        var bossCrit = _enemy.Type == Unit.UnitType.Boss && Random.value < Profile.BossCritChance;
        var hasEnemyBehaviour = _enemy.GetComponent<AbstractEnemyFeature>() != null;
        // Enemies with a feature component never get a critical death, whatever the rolls or the
        // forced flag.
        var isCriticalDeath = !hasEnemyBehaviour && (lastSpawned || lastEnemyCrit || randomCrit || subbossCrit || bossCrit || NextHitCritical);
        // The forced critical applies to one kill only.
        NextHitCritical = false;
        return isCriticalDeath;
    }

    /// <summary>
    /// Определяет, будет ли данная анимация промежуточной.
    /// </summary>
    private bool IsIntermediateAnimation()
    {
        return Random.value < Profile.RandomIntermediateAnimChance;
    }

    /// <summary>
    /// Вызывается когда, персонаж готовится нанести удар по врагу.
    /// </summary>
    /// <param name="enemy">Враг.</param>
    private void OnCharacterAboutToHit(Enemy enemy)
    {
        // Bosses are never stored as the target, so the last non-boss enemy stays in _enemy.
        if (enemy.Type == Unit.UnitType.Boss)
        {
            return;
        }

        _enemy = enemy;
    }

    /// <summary>
    /// Сигнальная функция, вызывающаяся перед удалением объекта.
    /// </summary>
    private void OnDestroy()
    {
        if (_character == null)
        {
            return;
        }

        // OnSetAnimation stays subscribed here, only the hit handler is removed.
        _character.PreHitEnemyEvent -= OnCharacterAboutToHit;
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
