/*
 * Costume buff that scales drop chances and restores health after a run of weapon kills. After
 * KillHealthRestoreInterval counted kills, the counter goes back to zero and the character gains
 * MaxHealth worth of health. Drop rates are scaled by whichever of the two profile multipliers
 * shares their type.
 */
using UniversalLib;
using UnityEngine;

namespace BuffProfiles
{
    public class GirlCostumeWarriorItemBuff : ItemBuffBase<GirlCostumeWarriorItemBuffProfile>
    {
        private int _killedEnemies;

        void Awake ()
        {
            EventController.DropChanceProcessors.Add (DropChanceProcessor);
            EventController.EnemyKilledProcessors.Add (EnemyKilledProcessor);
        }

        void OnDestroy ()
        {
            EventController.DropChanceProcessors.Remove (DropChanceProcessor);
            EventController.EnemyKilledProcessors.Remove (EnemyKilledProcessor);
        }

        void EnemyKilledProcessor (Enemy enemy, ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
        {
            var character = Global.Instance.Character;
            // Only kills made while holding a melee weapon or an Unarmed-type weapon count. Kills with
            // no weapon never count.
            var weaponType = character.CurrentWeapon == null ? Weapon.WeaponType.Unarmed : character.CurrentWeapon.CurrentType;
            if (character.CurrentWeapon != null)
            {
                if (weaponType == Weapon.WeaponType.MeleeBlunt || weaponType == Weapon.WeaponType.MeleeCutting || weaponType == Weapon.WeaponType.Unarmed)
                {
                    _killedEnemies++;
                }
            }

            // This check runs on every kill, counted or not, and only an exact match fires: with
            // an interval of 5, the fifth counted kill heals and restarts the count.
            if (_killedEnemies == Profile.KillHealthRestoreInterval)
            {
                _killedEnemies = 0;
                character.AddHealth (character.MaxHealth);
            }
        }

        float DropChanceProcessor (CurrencyInfo dropRate)
        {
            // The first multiplier is tested first, so if both share a type only the first
            // applies. Example: a rate of 0.1 with a matching multiplier of 1.5 gives 0.15, while
            // unmatched types pass through.
            if (dropRate.Type == Profile.FirstDropChanceMultiplier.Type)
            {
                return dropRate.Value * Profile.FirstDropChanceMultiplier.Value;
            }

            if (dropRate.Type == Profile.SecondDropChanceMultiplier.Type)
            {
                return dropRate.Value * Profile.SecondDropChanceMultiplier.Value;
            }

            return dropRate.Value;
        }
    }
}
