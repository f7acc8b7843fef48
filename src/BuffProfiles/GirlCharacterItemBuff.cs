/*
 * Character item buff that changes max health, score gains and the selected skill set through
 * three EventController hooks. The hooks are added in Awake and removed in OnDestroy.
 */
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace BuffProfiles
{
    public class GirlCharacterItemBuff : ItemBuffBase<GirlCharacterItemBuffProfile>
    {
        void Awake ()
        {
            EventController.MaxHealthProcessors.Add (MaxHealthProcessor);
            EventController.ScoreIncreaseProcessors.Add (ScoreIncreaseProcessor);
            EventController.SelectedSkillsProcessors.Add (SelectedSkillsProcessor);
        }

        void OnDestroy ()
        {
            EventController.MaxHealthProcessors.Remove (MaxHealthProcessor);
            EventController.ScoreIncreaseProcessors.Remove (ScoreIncreaseProcessor);
            EventController.SelectedSkillsProcessors.Remove (SelectedSkillsProcessor);
        }

        void MaxHealthProcessor (ref int standardHealth, ref int extraHealth)
        {
            // Only standard health changes, and it never goes below 0: 3 with HealthAdd -5 gives
            // 0, and with HealthAdd 2 gives 5. Extra health passes through untouched.
            standardHealth = Mathf.Max (standardHealth + Profile.HealthAdd, 0);
        }

        float ScoreIncreaseProcessor (float scoreAdd)
        {
            return scoreAdd * Profile.ScoreMultiplier;
        }

        [NotNull]
        SkillProfile[] SelectedSkillsProcessor ([NotNull] SkillProfile[] skills)
        {
            // Builds a new array with Profile.Skill appended and leaves the incoming array as it
            // was.
            var list = skills.ToList ();
            list.Add (Profile.Skill);
            return list.ToArray ();
        }
    }
}
