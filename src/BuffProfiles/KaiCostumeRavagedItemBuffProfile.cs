/*
 * Profile asset with a score add of 10 and a minimum health of 1 by default; Create adds and
 * initializes its buff component.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class KaiCostumeRavagedItemBuffProfile : ItemBuffProfile
	{
		public int ScoreAdd = 10;

		public int MinHealth = 1;

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiCostumeRavagedItemBuff result = container.AddComponent<KaiCostumeRavagedItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
