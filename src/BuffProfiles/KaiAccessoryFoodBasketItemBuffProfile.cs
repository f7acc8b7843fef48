/*
 * Profile asset holding a health range, 1 to 3 by default; Create adds its buff component and
 * initializes it with this profile.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class KaiAccessoryFoodBasketItemBuffProfile : ItemBuffProfile
	{
		public int MinHealthAdd = 1;

		public int MaxHealthAdd = 3;

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiAccessoryFoodBasketItemBuff result = container.AddComponent<KaiAccessoryFoodBasketItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
