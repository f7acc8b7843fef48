/*
 * Costume buff that multiplies by BuffsKillCountMultiplier the kill count of each skill whose buff
 * is listed in ImprovedBuffs. It also gives the character a ready InternalReserves buff for each
 * kill by a projectile whose profile is ArrowProjectile, and both hooks live from Awake to
 * OnDestroy.
 */
using UnityEngine;

namespace BuffProfiles
{
    public class GirlCostumeShrineMaidenItemBuff : ItemBuffBase<GirlCostumeShrineMaidenItemBuffProfile>
    {
        void Awake ()
        {
            EventController.SkillKillCountProcessors.Add (SkillKillCountProcessor);
            EventController.EnemyKilledProcessors.Add (EnemyKilledProcessor);
        }

        void OnDestroy ()
        {
            EventController.SkillKillCountProcessors.Remove (SkillKillCountProcessor);
            EventController.EnemyKilledProcessors.Remove (EnemyKilledProcessor);
        }

        float SkillKillCountProcessor (float currentCount, SkillProfile skillProfile)
        {
            return Profile.ImprovedBuffs.Contains (skillProfile.Buff)
                ? currentCount * Profile.BuffsKillCountMultiplier
                : currentCount;
        }

        void EnemyKilledProcessor (Enemy enemy, ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
        {
            var projectile = killer as Projectile;

            // Kills by other projectiles or by non-projectiles give nothing.
            if (projectile != null && projectile.Profile == Profile.ArrowProjectile)
            {
                Global.Instance.Character.AddReadyBuff (Profile.InternalReserves, null, false);
            }
        }
    }
}
