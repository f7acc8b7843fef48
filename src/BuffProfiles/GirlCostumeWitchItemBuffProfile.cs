/*
 * Profile asset with two skill multipliers, 0.75 for kill count and 1.25 for duration by default;
 * Create adds and initializes its buff component.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class GirlCostumeWitchItemBuffProfile : ItemBuffProfile
	{
		public float SkillKillCountMultiplier = 0.75f;

		public float SkillDurationMultiplier = 1.25f;

		public override AbstractItemBuff Create(GameObject container)
		{
			GirlCostumeWitchItemBuff result = container.AddComponent<GirlCostumeWitchItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
