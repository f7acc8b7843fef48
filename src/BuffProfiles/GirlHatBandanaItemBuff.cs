/*
 * Hat buff that gives the character StartBuff as a ready buff one frame after it starts, and
 * multiplies by BuffKillCountMultiplier the kill count of the skill whose buff is ImprovedBuff.
 */
using System.Collections;
using JetBrains.Annotations;

namespace BuffProfiles
{
    public class GirlHatBandanaItemBuff : ItemBuffBase<GirlHatBandanaItemBuffProfile>
    {
        void Awake ()
        {
            EventController.SkillKillCountProcessors.Add (SkillKillCountProcessor);
        }

        void OnDestroy ()
        {
            EventController.SkillKillCountProcessors.Remove (SkillKillCountProcessor);
        }

        IEnumerator Start ()
        {
            // Start runs as a coroutine, and this yield delays the buff by one frame.
            yield return null;
            Global.Instance.Character.AddReadyBuff (Profile.StartBuff, null, false);
        }

        float SkillKillCountProcessor (float currentCount, SkillProfile skillProfile)
        {
            return skillProfile.Buff == Profile.ImprovedBuff
                ? currentCount * Profile.BuffKillCountMultiplier
                : currentCount;
        }
    }
}
