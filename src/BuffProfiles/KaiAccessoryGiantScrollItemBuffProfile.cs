/*
 * Profile with no settings; Create adds its buff component to the container and calls Init with
 * this profile.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class KaiAccessoryGiantScrollItemBuffProfile : ItemBuffProfile
	{
		public override AbstractItemBuff Create(GameObject container)
		{
			KaiAccessoryGiantScrollItemBuff result = container.AddComponent<KaiAccessoryGiantScrollItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
