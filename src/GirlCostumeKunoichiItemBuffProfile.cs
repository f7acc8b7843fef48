/*
 * Holds time-warp settings. An editor context menu action builds DstCurve from SrcCurve by
 * stretching key times and reshaping key values, and Create adds the buff component.
 */
using System.Linq;
using UnityEngine;
using UniversalLib;

public class GirlCostumeKunoichiItemBuffProfile : ItemBuffProfile
{
	public AnimationCurve SrcCurve;

	public AnimationCurve DstCurve;

	public float TimeWarpDurationMul = 1.5f;

	public float TimeWarpPowerMul = 1f;

	public CurrencyInfo CurrencyMulAddPerKill = new CurrencyInfo(0.05f, CurrencyInfo.Currency.Gold);

	[ContextMenu("Process")]
	private void Process()
	{
		Keyframe[] array = SrcCurve.keys.ToArray();
		DstCurve = new AnimationCurve(array);
		DstCurve.preWrapMode = SrcCurve.preWrapMode;
		DstCurve.postWrapMode = SrcCurve.postWrapMode;
		float num = 1f / TimeWarpPowerMul;
		for (int i = 0; i < array.Length; i++)
		{
			Keyframe result = array[i];
			result.time *= TimeWarpDurationMul;
			// Dividing the tangents by the same factor keeps the curve's shape; a key at time 2
			// with slope 1 and a factor of 1.5 moves to time 3 with a slope of about 0.67.
			result.inTangent /= TimeWarpDurationMul;
			result.outTangent /= TimeWarpDurationMul;
			// With a power of 2, a value of 0.5 becomes lerp(0.5, 0.25, 0.5) = 0.375, while 1
			// stays 1.
			result.value = Mathf.Lerp(result.value, result.value * num, 1f - result.value);
			array[i] = result;
		}
		// Keyframe is a struct and keys returns a copy, so the edited array has to be assigned
		// back.
		DstCurve.keys = array;
	}

	public override BuffProfiles.AbstractItemBuff Create(GameObject container)
	{
		BuffProfiles.GirlCostumeKunoichiItemBuff result = container.AddComponent<BuffProfiles.GirlCostumeKunoichiItemBuff>();
		result.Init(this);
		return result;
	}
}
