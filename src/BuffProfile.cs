/*
 * Base asset for buff settings, holding shared notification, score, field-of-view, time-warp and
 * background-fade options. A subclass implements CreateBuff by calling the generic helper with its
 * own buff component type. The helper adds that component to the target GameObject, sets its
 * starter and instant-start flag, then calls Init with this profile.
 */
using JetBrains.Annotations;
using UnityEngine;

public abstract class BuffProfile : ScriptableObject
{
    public string NameKey = string.Empty;
    public Color NotificationColor = Color.white;
    public bool CanBeParallellyExecuted;
    public int ScoreMultiplierIncrease;
    public Sprite CombatPopupIcon;

    public bool FovEnabled;
    public AnimationCurve CameraFovCurve;

    public bool TimeWarpEnabled;
    public bool TimeWarpStopOnTouch = true;
    public float TimeWarpCharacterFactor;
    public float TimeWarpEnemiesFactor;
    public float TimeWarpParticlesFactor;
    public float MaxFactorToLockInput = -1f;
    /// <summary>
    /// Default shape: 1 at key time 0, down to 0.3 by 0.3, held until 0.8, back to 1 at 1.2.
    /// </summary>
    public AnimationCurve TimeWarpCurve = new AnimationCurve(
        new Keyframe(0, 1.0f),
        new Keyframe(0.3f, 0.3f),
        new Keyframe(0.8f, 0.3f),
        new Keyframe(1.2f, 1.0f));

    public bool BacgroindFadeEnabled;
    public float BackgroundFadeInTime;
    public float BackgroundFadeOutTime;
    public float BackgroundFadeInAlpha;
    public LevelBackgroundProfile.Layer.LayerType BackgroundFadeLayer = LevelBackgroundProfile.Layer.LayerType.WingsOfThePoenix;
    public float BackgroundInDelay;
    public float BackgroundOutDelay;

    public bool IsPassive;

    public abstract AbstractBuff CreateBuff(GameObject gameObject, [NotNull] IBuffStarter buffStarter, bool instantStart);

    protected AbstractBuff CreateBuff<T>(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
        where T : AbstractBuff
    {
        T buff = gameObject.AddComponent<T>();
        buff.BuffStarter = buffStarter;
        buff.InstantStart = instantStart;
        // Init runs after BuffStarter and InstantStart are set, so it can read both. On failure
        // the new component is destroyed and null is returned, so callers must check the result.
        bool inited = buff.Init(this);
        if(!inited)
            Destroy(buff);
        
        return inited ? buff : null;
    }
}
