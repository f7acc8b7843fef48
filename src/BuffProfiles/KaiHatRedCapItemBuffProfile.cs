/*
 * Profile with no fields of its own; Create attaches its buff component and calls Init with this
 * profile.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class KaiHatRedCapItemBuffProfile : ItemBuffProfile
	{
		public override AbstractItemBuff Create(GameObject container)
		{
			KaiHatRedCapItemBuff result = container.AddComponent<KaiHatRedCapItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
