/*
 * Pairs a buff profile with an activation probability; Create adds and initializes its buff
 * component.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class KaiCostumeBlackBeltItemBuffProfile : ItemBuffProfile
	{
		/// <summary>
		/// Has no initializer, so it is 0 unless set on the asset.
		/// </summary>
		public float BuffActivationProbability;

		public BuffProfile ActivatedBuff;

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiCostumeBlackBeltItemBuff result = container.AddComponent<KaiCostumeBlackBeltItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
