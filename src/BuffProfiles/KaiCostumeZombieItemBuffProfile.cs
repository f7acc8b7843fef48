/*
 * Profile asset that bundles a resurrection profile with health, kill count, resurrection chance
 * and skill multiplier settings; Create adds its buff component and initializes it with this
 * profile.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class KaiCostumeZombieItemBuffProfile : ItemBuffProfile
	{
		public ResurrectionProfile ResurrectionProfile;

		public int StartHealthAdd = 2;

		public int HealthAddPerKills = 1;

		public int KillsToAddHealth = 200;

		public float ResurrectionChance = 0.5f;

		public int ResurrectionHealth = 1;

		public float SkillKillCountMultiplier = 2f;

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiCostumeZombieItemBuff result = container.AddComponent<KaiCostumeZombieItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
