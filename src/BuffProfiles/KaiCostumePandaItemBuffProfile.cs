/*
 * Profile asset with an evasion chance of 0.25 by default; Create adds its buff component and
 * initializes it with this profile.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class KaiCostumePandaItemBuffProfile : ItemBuffProfile
	{
		public float EvasionChance = 0.25f;

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiCostumePandaItemBuff result = container.AddComponent<KaiCostumePandaItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
