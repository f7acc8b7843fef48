/*
 * Character item profile that inherits the Skill field and adds a health amount and score and
 * silver multipliers; Create attaches its buff component initialized with this profile.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class GirlCharacterItemBuffProfile : CharacterItemBuffProfile
	{
		public int HealthAdd = 1;

		public float ScoreMultiplier = 1.1f;

		public float SilverMultiplier = 1.1f;

		public override AbstractItemBuff Create(GameObject container)
		{
			GirlCharacterItemBuff result = container.AddComponent<GirlCharacterItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
