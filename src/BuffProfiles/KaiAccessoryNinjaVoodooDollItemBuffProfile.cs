/*
 * Profile asset with two kill count thresholds, 2 and 3 by default; Create attaches its buff
 * component and initializes it with this profile.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class KaiAccessoryNinjaVoodooDollItemBuffProfile : ItemBuffProfile
	{
		public int KillCountToKill = 2;

		public int KillCountToHeal = 3;

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiAccessoryNinjaVoodooDollItemBuff result = container.AddComponent<KaiAccessoryNinjaVoodooDollItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
