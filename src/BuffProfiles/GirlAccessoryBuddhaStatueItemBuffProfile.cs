/*
 * Profile with no settings of its own; Create adds its buff component to the container and
 * initializes it with this profile.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class GirlAccessoryBuddhaStatueItemBuffProfile : ItemBuffProfile
	{
		public override AbstractItemBuff Create(GameObject container)
		{
			GirlAccessoryBuddhaStatueItemBuff result = container.AddComponent<GirlAccessoryBuddhaStatueItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
