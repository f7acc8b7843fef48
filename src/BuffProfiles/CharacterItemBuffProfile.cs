/*
 * Adds a skill profile field to item buff profiles; assets saved under the old field name still
 * load into it.
 */
using UnityEngine.Serialization;

namespace BuffProfiles
{
	public abstract class CharacterItemBuffProfile : ItemBuffProfile
	{
		[FormerlySerializedAs("RangedMastery")]
		public SkillProfile Skill;
	}
}
