/*
 * Profile in the global namespace with no settings; Create adds the buff component from
 * BuffProfiles and initializes it with this profile.
 */
using UnityEngine;

public class GirlAccessoryChineseSwordItemBuffProfile : ItemBuffProfile
{
	public override BuffProfiles.AbstractItemBuff Create(GameObject container)
	{
		BuffProfiles.GirlAccessoryChineseSwordItemBuff result = container.AddComponent<BuffProfiles.GirlAccessoryChineseSwordItemBuff>();
		result.Init(this);
		return result;
	}
}
