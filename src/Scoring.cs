/*
 * Tracks a combat scene's score, score multiplier and flawless-hit streak, reachable through the
 * static Instance set in Awake. Callers report OnStartHit before a hit, OnHitSuccess after it, and
 * OnMiss or OnHurt on failure. Each call updates ProtectedInt state and pushes the new values to
 * CombatSceneGuiMap. Score gains and multiplier changes made here pass through EventController
 * first. Enough flawless hits in a row raise the multiplier, misses and hurts reset it, and
 * LockState halts hit scoring and every multiplier change.
 */
using System; 
using UnityEngine; 
 
public class Scoring: MonoBehaviour 
{ 
    public enum HitType 
    { 
        Unarmed, 
        MeleeWeapon, 
        Projectile, 
        SkillCast, 
        SkillHit, 
    } 
    /// <summary>
    /// Whether the target of the hit in progress was in a flawless zone when OnStartHit ran.
    /// </summary>
    private bool _useFlawlessHit; 
    /// <summary>
    /// Starts at 1 and is read back as a plain int through the implicit conversion.
    /// </summary>
    private ProtectedInt _scoreMultiplier = 1; 
    private ProtectedInt _flawlessHitCount; 
    /// <summary>
    /// The sub-boss whose flawless state is latched in _subBossFlawless; it is cleared once that
    /// boss is dead.
    /// </summary>
    private Enemy _lastBossEnemy; 
    private bool _subBossFlawless; 
    private MainCharacter _character; 
    public bool LockState; 
    public ScoringProfile Profile { get; private set; } 
    public ProtectedInt Score { get; private set; } 
    public static Scoring Instance { get; private set; } 
 
    public int ScoreMultiplier 
    { 
        get { return _scoreMultiplier; } 
    } 
    public bool IsPerfect { get; set; } 
 
    void Awake() 
    { 
        Instance = this; 
        Profile = Resources.Load<ScoringProfile>("DesignData/Scoring/ScoringProfile"); 
        if (Profile == null) 
        { 
            Debug.LogError("Scoring is broken"); 
        } 
    } 
 
    void OnDestroy() 
    { 
        if (Instance == this) 
        { 
            Instance = null; 
        } 
    } 
 
    // Use this for initialization 
    void Start() 
    { 
        _character = Global.Instance.Character; 
        Reset(true); 
    } 
 
    public void Reset(bool fullReset) 
    { 
        _character = Global.Instance.Character; 
        SetScoreMultiplier(EventController.ProcessScoreMultiplierReset(true), false); 
        _subBossFlawless = false; 
        _useFlawlessHit = false; 
        _flawlessHitCount = 0; 
        LockState = false; 
        // A partial reset keeps Score and IsPerfect and only restarts the multiplier and the
        // flawless streak.
        if (fullReset) 
        { 
            IsPerfect = true; 
            Score = 0; 
        } 
        CombatSceneGuiMap.Instance.SetFlawlessCounterFillPercent(0f); 
        CombatSceneGuiMap.Instance.SetScore(Score); 
    } 
 
    public void OnStartHit(ISceneObject sceneObject) 
    { 
        _useFlawlessHit = IsObjectInFlawlessZone(sceneObject); 
    } 
 
    /// <summary>
    /// The tracked sub-boss answers with its latched flag. Any other object is checked against the
    /// left or right flawless area, chosen by which side of the character it stands on.
    /// </summary>
    public bool IsObjectInFlawlessZone(ISceneObject sceneObject) 
    { 
        if (_lastBossEnemy == sceneObject) return _subBossFlawless; 
        return _character.GetOrientationTo(sceneObject) == UnitBase.Side.Left ? CombatSceneGuiMap.Instance.IsLeftFlawlessActive : CombatSceneGuiMap.Instance.IsRightFlawlessActive; 
    } 
 
    public void OnHitSuccess( 
		HitType? hitType = null,
		bool? flawlessHit = null, 
		Weapon.WeaponType? weaponType = null) 
    { 
        if (GameTuturialController.Instance != null) return; 
        if (LockState) return; 
 
        // A dead sub-boss stops being tracked, so the next one can latch its own state.
        if (_lastBossEnemy != null && _lastBossEnemy.IsDead) _lastBossEnemy = null; 
        Enemy enemy = Global.Instance.CurrentBoss; 
        SubBoss subBoss = enemy != null ? enemy.SubBossContoller : null; 
        if (_lastBossEnemy == null && _lastBossEnemy != enemy) 
        { 
            _lastBossEnemy = null; 
            _subBossFlawless = false; 
        } 
 
        // The first successful hit while a sub-boss is current latches that boss. It keeps this
        // hit's OnStartHit zone result for later hits until the boss dies.
        if (_lastBossEnemy == null && subBoss != null) 
        { 
            _lastBossEnemy = enemy; 
            _subBossFlawless = _useFlawlessHit; 
        } 
 
        // Missing and skill hit types count as unarmed or melee, depending on whether the
        // character holds a weapon; projectile hits keep their type.
        if (hitType == null || hitType == HitType.SkillCast || hitType == HitType.SkillHit) hitType = _character.CurrentWeapon == null ? HitType.Unarmed : HitType.MeleeWeapon; 
 
        bool hasKiSrike = false; 
        foreach (var buff in AbstractBuff.AllBuffs) 
        { 
            if (buff is KiStrikesBuff || (weaponType != null && buff is WeaponMasteryBuff && ((WeaponMasteryBuff)buff).WeaponTypes.Contains(weaponType.Value))) 
            { 
                hasKiSrike = true; 
                break; 
            } 
        } 
 
        // An explicit flawlessHit replaces the buff check. Non-projectile hits are also flawless
        // when the zone says so: the latched sub-boss flag if a boss is tracked, otherwise the
        // OnStartHit result.
        bool useFlawlessHit = (flawlessHit != null ? flawlessHit.Value : hasKiSrike) || (hitType != HitType.Projectile && hitType != null && (_lastBossEnemy != null ? _subBossFlawless : _useFlawlessHit)); 
		// Projectile hits use the unarmed counts. Score is read as an int, added to, and stored as
		// a new ProtectedInt with a fresh key.
		Score += EventController.ProcessScoreIncrease(Mathf.RoundToInt(GetHitScore(useFlawlessHit, hitType == HitType.MeleeWeapon && hitType != null))); 
 
        if (useFlawlessHit) 
        { 
            _flawlessHitCount += 1; 
            // Example: with FlawlessHitsToNextLevel at 5, the fifth flawless hit raises the
            // multiplier by one and restarts the streak at 0.
            if (_flawlessHitCount >= Profile.FlawlessHitsToNextLevel) 
            { 
                SetScoreMultiplier(EventController.ProcessScoreMultiplierIncrease(ScoreMultiplier + 1), true); 
                _flawlessHitCount = 0; 
            } 
 
            // This is computed after any level-up, so the bar shows 0 right after one; at 3 of 5
            // it shows 0.6.
            var percent = _flawlessHitCount / (float)Profile.FlawlessHitsToNextLevel; 
            CombatSceneGuiMap.Instance.SetFlawlessCounterFillPercent(percent); 
            TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.FlawlessHit); 
        } 
        CombatSceneGuiMap.Instance.SetScore(Score); 
    } 
 
    private int GetHitScore(bool flawless, bool meleeWeapon) 
    { 
        // Picks one of four profile counts by flawless and weapon, then multiplies by the
        // multiplier in force before this hit's possible level-up; for example, 10 times 3 gives
        // 30.
        int ss = flawless ? meleeWeapon ? Profile.FlawlessWeaponScoreCount : Profile.FlawlessUnarmedScoreCount : meleeWeapon ? Profile.NormalWeaponScoreCount : Profile.NormalUnarmedScoreCount; 
        ss *= ScoreMultiplier; 
        return ss; 
    } 
 
    public void OnGetWeapon(Weapon weapon) 
    { 
        SetScoreMultiplier(EventController.ProcessScoreMultiplierIncrease(ScoreMultiplier + 1), true); 
    } 
 
    public void OnProjectileUsed(Projectile projectile) 
    { 
        return;  
    } 
 
    public void OnMiss() 
    { 
        _flawlessHitCount = 0; 
        CombatSceneGuiMap.Instance.SetFlawlessCounterFillPercent(0f); 
        SetScoreMultiplier(EventController.ProcessScoreMultiplierReset(false), false); 
        IsPerfect = false; 

    } 
 
    public void OnHurt() 
    { 
        // Being hurt costs nothing while any LesserDeflectionBuff is active.
        if (AbstractBuff.AllBuffs.Exists(b => b is LesserDeflectionBuff)) return; 
        _flawlessHitCount = 0; 
        CombatSceneGuiMap.Instance.SetFlawlessCounterFillPercent(0f); 
        SetScoreMultiplier(EventController.ProcessScoreMultiplierReset(false), false); 
        IsPerfect = false; 
    } 
 
    public void OnComboComplete(ComboProfile combo) 
    { 
        return; 
    } 
 
    public void OnSkillCompete(SkillProfile skill) 
    { 
        return; 
    } 
 
    public void OnLevelFlawlessComplete(LevelScenario level) 
    { 
        if (GameTuturialController.Instance != null) return; 
        if (level == null) return; 
        Score += EventController.ProcessScoreIncrease(Mathf.RoundToInt(level.FlawlessCompleteScore)); 
    } 
 
    public void AddScoreMultiplier(int count, bool showIncreasingAnimation = true) 
    { 
        SetScoreMultiplier(EventController.ProcessScoreMultiplierIncrease(ScoreMultiplier + count), showIncreasingAnimation); 
    } 
 
    public void SetScoreMultiplier(int count, bool showIncreasingAnimation) 
    { 
        if (LockState) return; 
        if (CombatSceneGuiMap.Instance == null || Profile == null) return; 
        _scoreMultiplier = count; 
        CombatSceneGuiMap.Instance.SetScoreMultiplier(count, Profile.Comment, showIncreasingAnimation); 
    } 
}
