/*
 * Profile with no settings; Create adds its buff component and initializes it with this profile.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class KaiHatPumpkinHeadItemBuffProfile : ItemBuffProfile
	{
		public override AbstractItemBuff Create(GameObject container)
		{
			KaiHatPumpkinHeadItemBuff result = container.AddComponent<KaiHatPumpkinHeadItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
