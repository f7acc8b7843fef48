/*
 * Counts down one animation at a time for a Unit and tells the Unit when the hit moment and the
 * end of the animation are reached. Something outside this class drives it through CustomUpdate,
 * using the unit's own DeltaTime. Start fills AnimationMap from the unit's profile, so a
 * StartTimer call made before Start finds no entry and does nothing. StartTimer loads the duration
 * and hit offset for a state. When the instance is stored in the pool, the timer is reset so the
 * object stays idle until the next StartTimer.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationEventTimer : MonoBehaviour, IObjectPoolElement {
    private Unit _unit;
    private float _timer;
    /// <summary>
    /// Remaining-time threshold for the hit. Because the timer counts down, it holds Duration minus
    /// HitTime rather than HitTime.
    /// </summary>
    private float _hitTime;
    private bool _useHit = false;
    private AnimationMapProfile _animationMapProfile;

    public readonly Dictionary<Unit.MainAnimationState, AnimationMapProfile.AnimationConfig> AnimationMap = new Dictionary<Unit.MainAnimationState, AnimationMapProfile.AnimationConfig>();
    public float FlipJumpHeight { get; private set; }

    /// <summary>
    /// Seconds left until the hit moment. For example, a timer of 0.8 with _hitTime 0.6 gives 0.2.
    /// The value is negative once the hit point has passed.
    /// </summary>
    public float TimeToHit
    {
        get { return _timer - _hitTime; }
    }

    public Unit.MainAnimationState CurrentState { get; private set; }

    private void Awake()
    {
        _unit = GetComponent<Unit>();
    }

    private void Start()
    {
        _animationMapProfile = _unit.AnimationMap;
        FlipJumpHeight = _animationMapProfile.FlipJumpHeight;

        foreach (AnimationMapProfile.AnimationConfig config in _animationMapProfile.Animations)
        {
            // Dictionary.Add throws if the profile lists the same AnimationState twice.
            AnimationMap.Add(config.AnimationState, config);
        }
    }

    public void CustomUpdate()
    {
        // A timer at or below zero means idle, and ResetTimer sets it to -1 for that reason.
        if (_timer <= 0 || _unit == null)
        {
            return;
        }

        _timer -= _unit.DeltaTime;

        if (_useHit && _timer <= _hitTime)
        {
            _useHit = false;
            _unit.OnAnimationHitEvent();
        }

        // This fires on the tick that crosses zero. After that the timer stays at or below zero,
        // so later calls return early and each StartTimer yields at most one completion or death
        // callback.
        if (_timer <= 0f)
        {
            if (_unit.IsDead)
            {
                _unit.OnDeathComplete();
            }
            else
            {
                _unit.OnAnimationCompleteEvent();
            }
        }
    }

    public void StartTimer(Unit.MainAnimationState animState)
    {
        if (_unit == null || animState == Unit.MainAnimationState.Null)
        {
            return;
        }

        // An unknown state leaves the running timer and CurrentState unchanged.
        if (!AnimationMap.ContainsKey(animState))
        {
            return;
        }

        CurrentState = animState;
        AnimationMapProfile.AnimationConfig config = AnimationMap[animState];
        _timer = config.Duration;
        _useHit = config.IsHitAnimation;
        // For example, Duration 1.0 and HitTime 0.3 give _hitTime 0.7. The hit then fires on the
        // first tick that brings the timer to 0.7 or below, about 0.3 s after the start.
        _hitTime = config.Duration - config.HitTime;
    }

    public void ResetTimer()
    {
        this._timer = -1;
    }

    public void OnStoringInPool()
    {
        ResetTimer();
    }

    public void OnGrabbedFromPool()
    {
    }

    public void OnUninitializedObjectCreated()
    {
    }
}
