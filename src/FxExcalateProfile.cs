/*
 * Holds a time value and three hit-count thresholds, each defaulting to one, as asset data.
 */
using UnityEngine;

public class FxExcalateProfile : ScriptableObject {
	public float TimeToExcalate = 1f;
	public int HitsToExclalateTrail = 1;
	public int HitsToExcalateImpact = 1;
	public int HitsToExcalateRipple = 1;
}
