/*
 * Profile asset with a per-kill recharge of 3 and a list of buff profiles; Create adds its buff
 * component and initializes it with this profile.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BuffProfiles
{
	public class KaiHatBlackSunglassesItemBuffProfile : ItemBuffProfile
	{
		public int BuffRechargePerKill = 3;

		/// <summary>
		/// Starts empty; its entries come from the asset.
		/// </summary>
		public List<BuffProfile> Buffs = new List<BuffProfile>();

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiHatBlackSunglassesItemBuff result = container.AddComponent<KaiHatBlackSunglassesItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
