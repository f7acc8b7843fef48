/*
 * Costume buff that scales every skill's kill count by SkillKillCountMultiplier and every skill's
 * duration by SkillDurationMultiplier, whatever the skill. The hooks are added in Awake and
 * removed in OnDestroy.
 */
using JetBrains.Annotations;

namespace BuffProfiles
{
    public class GirlCostumeWitchItemBuff : ItemBuffBase<GirlCostumeWitchItemBuffProfile>
    {
        void Awake ()
        {
            EventController.SkillDurationProcessors.Add (ProcessSkillDuration);
            EventController.SkillKillCountProcessors.Add (ProcessSkillKillCount);
        }

        void OnDestroy ()
        {
            EventController.SkillDurationProcessors.Remove (ProcessSkillDuration);
            EventController.SkillKillCountProcessors.Remove (ProcessSkillKillCount);
        }

        float ProcessSkillKillCount (float currentCount, SkillProfile skillProfile)
        {
            // The skill profile is ignored, so a multiplier of 1.5 turns a count of 4 into 6.
            return currentCount * Profile.SkillKillCountMultiplier;
        }

        float ProcessSkillDuration (float duration, SkillProfile skillProfile)
        {
            return duration * Profile.SkillDurationMultiplier;
        }
    }
}
