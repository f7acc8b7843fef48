using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Length of each animation state of a unit and, for hit animations, the moment of the hit,
/// counted from the animation start.
/// </summary>
public class AnimationMapProfile : ScriptableObject
{
    public float FlipJumpHeight;
    public List<AnimationConfig> Animations = new List<AnimationConfig>();

    [Serializable]
    public class AnimationConfig
    {
        public Unit.MainAnimationState AnimationState;
        public float Duration;
        public bool IsHitAnimation;
        public float HitTime;
    }
}
