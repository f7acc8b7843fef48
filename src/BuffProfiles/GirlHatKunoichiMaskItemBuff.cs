/*
 * Hat buff that scales every sub-boss scenario speed by SubbossSpeedMultiplier and rewards
 * projectile kills of a SubBoss with more shots. If the current weapon shoots projectiles, its
 * HitCount grows by one and StartHitCount is set to the same value. Otherwise the projectile's
 * parent weapon is spawned for the character with one hit.
 */
using JetBrains.Annotations;

namespace BuffProfiles
{
    public class GirlHatKunoichiMaskItemBuff : ItemBuffBase<GirlHatKunoichiMaskItemBuffProfile>
    {
        void Awake ()
        {
            EventController.SubbossScenarioSpeedProcessors.Add (SubbossScenarioSpeedProcessor);
            EventController.EnemyKilledProcessors.Add (EnemyKilledProcessor);
        }

        void OnDestroy ()
        {
            EventController.SubbossScenarioSpeedProcessors.Remove (SubbossScenarioSpeedProcessor);
            EventController.EnemyKilledProcessors.Remove (EnemyKilledProcessor);
        }

        float SubbossScenarioSpeedProcessor (float speed, Enemy enemy)
        {
            return speed * Profile.SubbossSpeedMultiplier;
        }

        void EnemyKilledProcessor (Enemy enemy, ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
        {
            var projectile = killer as Projectile;

            if (projectile != null && enemy.Type == Unit.UnitType.SubBoss)
            {
                Weapon weapon;

                if (Character.CurrentWeapon != null && Character.CurrentWeapon.IsShotsProjectiles)
                {
                    weapon = Character.CurrentWeapon;
                    // Example: a HitCount of 3 becomes 4, and StartHitCount becomes 4 as well.
                    weapon.StartHitCount = weapon.HitCount = weapon.HitCount + 1;
                }
                else
                {
                    weapon = Weapon.SpawnWeapon (projectile.ParentWeaponProfile, Global.Instance.Character);
                    weapon.HitCount = 1;
                }
            }
        }
    }
}
