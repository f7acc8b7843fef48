/*
 * Profile asset with a skill kill count decrease and a score multiplier add, both 3 by default;
 * Create adds and initializes its buff component.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class KaiAccessoryToolboxItemBuffProfile : ItemBuffProfile
	{
		public int SkillKillCountDecrease = 3;

		public int ScoreMultiplierAdd = 3;

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiAccessoryToolboxItemBuff result = container.AddComponent<KaiAccessoryToolboxItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
