/*
 * Profile asset with two buff profiles and their chances, 0.15 and 0.05 by default; Create adds
 * its buff component and initializes it with this profile.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class KaiCostumeFuriousItemBuffProfile : ItemBuffProfile
	{
		public BuffProfile FlamingStrike;

		public BuffProfile Eartquake;

		public float FlamingStrikeChance = 0.15f;

		public float EarthquakeChance = 0.05f;

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiCostumeFuriousItemBuff result = container.AddComponent<KaiCostumeFuriousItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
