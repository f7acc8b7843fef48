/*
 * Timing and presentation for a warm-up sequence: a GUI prefab, a field-of-view curve, durations,
 * HUD and booster timings, and per-WarmingType overrides in DurationMap.
 */
using System; 
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.Serialization; 
 
public class WarmingProfile : ScriptableObject 
{ 
	[Serializable] 
	public class AnimationDuration 
	{ 
		public Unit.WarmingType WarmingType; 
		public float FovCurveDelay; 
		public float Duration = 2f; 
	}

	public GameObject WarmingGUIPrefab;
	public AnimationCurve FovCurve;
	public float Duration = 3f;
	public float HudShowDelay = 3f;
	public float IncreaseHitRangeDuration = 2f;
	/// <summary>
	/// Assets saved with the field name AnimationPauseTime still load their value into
	/// AnimationFirstPartLength.
	/// </summary>
	[FormerlySerializedAs("AnimationPauseTime")]
	public float AnimationFirstPartLength = 2f;
	public float AnimationSecondPartLength = 1.2f;

	public float BoosterShowInterval = 1.25f;
    public float BoosterScreenFadePower = 0.5f;
    public float BoosterScreenFadeInDuration = 0.5f;
    public float BoosterScreenFadeOutDuration = 0.5f;

	public List<AnimationDuration> DurationMap = new List<AnimationDuration>();
}
