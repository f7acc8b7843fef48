/*
 * Profile asset with an invulnerability duration of 3 by default; Create adds its buff component
 * initialized with this profile.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class KaiHatGrinderItemBuffProfile : ItemBuffProfile
	{
		public float InvunerabilityDuration = 3f;

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiHatGrinderItemBuff result = container.AddComponent<KaiHatGrinderItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
