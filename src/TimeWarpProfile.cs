/*
 * Designer settings for a time warp: its type, a speed curve, separate speed factors and stop
 * conditions. Clone returns an independent copy of them.
 */
using System.Linq; 
using UnityEngine; 
 
public class TimeWarpProfile : ScriptableObject 
{ 
    public TimeWarp.WarpType WarpType;       
    public float PredictTime = 0.2f; 
    /// <summary>
    /// The default curve starts at 1, drops to 0.3 between times 0.3 and 0.8, and returns to 1 at
    /// 1.2.
    /// </summary>
    public AnimationCurve WarpCurve = new AnimationCurve(new []{ 
        new Keyframe(0f,1f), 
        new Keyframe(0.3f,0.3f), 
        new Keyframe(0.8f,0.3f), 
        new Keyframe(1.2f,1f)});

    public float CharacterWarpFactor = 1f;
    public float EnemiesWarpFactor = 1f;
    public float ParticlesWarpFactor = 1f;
    public bool StopOnTouch;
    public bool StopOnCharacterHurt;
    public float MaxFactorToLockInput = -1f;

    public TimeWarpProfile Clone()
    {
        TimeWarpProfile profile = CreateInstance<TimeWarpProfile>();
        profile.WarpType = WarpType;
        profile.PredictTime = PredictTime;
        // Building a new curve from copied keys keeps edits to the clone off the original. The
        // constructor cannot carry wrap modes, so they are copied next.
        profile.WarpCurve = new AnimationCurve(WarpCurve.keys.ToArray());
        profile.WarpCurve.preWrapMode = WarpCurve.preWrapMode;
        profile.WarpCurve.postWrapMode = WarpCurve.postWrapMode;
        profile.CharacterWarpFactor = CharacterWarpFactor;
        profile.EnemiesWarpFactor = EnemiesWarpFactor;
        profile.ParticlesWarpFactor = ParticlesWarpFactor;
        profile.StopOnTouch = StopOnTouch;
        profile.StopOnCharacterHurt = StopOnCharacterHurt;
        profile.MaxFactorToLockInput = MaxFactorToLockInput;
        return profile;
    }
}
