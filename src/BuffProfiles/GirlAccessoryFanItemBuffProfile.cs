/*
 * Profile asset holding a pair of diamond amounts and a skill kill count multiplier; Create adds
 * the buff component and passes this profile to its Init.
 */
using UnityEngine;
using UniversalLib;

namespace BuffProfiles
{
	public class GirlAccessoryFanItemBuffProfile : ItemBuffProfile
	{
		/// <summary>
		/// Defaults give a lower amount of 1 diamond and an upper amount of 2.
		/// </summary>
		public CurrencyInfo MinCurrencyPerTornado = new CurrencyInfo(1f, CurrencyInfo.Currency.Diamond);

		public CurrencyInfo MaxCurrencyPerTornado = new CurrencyInfo(2f, CurrencyInfo.Currency.Diamond);

		public float SkillKillCountMultiplier = 0.75f;

		public override AbstractItemBuff Create(GameObject container)
		{
			GirlAccessoryFanItemBuff result = container.AddComponent<GirlAccessoryFanItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
