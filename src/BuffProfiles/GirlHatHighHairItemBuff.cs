/*
 * Hat buff that acts when its own hat flies down and pays extra currency for sub-boss kills. On
 * fly-down it turns its effect on and kills each Enemy in the character's hit range (without
 * chaining or throwing) as a skill-cast kill. It then hands the character GivenWeapon and restores
 * the animation state recorded beforehand. Each SubBoss kill has a CurrencyChance.Value chance to
 * add one to a running count, which is added to totals of that currency's type.
 */
using System.Linq;
using JetBrains.Annotations;
using UniversalLib;
using UnityEngine;

namespace BuffProfiles
{
    public class GirlHatHighHairItemBuff : ItemBuffBase<GirlHatHighHairItemBuffProfile>
    {
        private int _currencyGained;

        void Awake ()
        {
            EventController.HatFlyDownProcessors.Add (HatFlyDownProcessor);
            EventController.EnemyKilledProcessors.Add (EnemyKilledProcessor);
            EventController.TotalCurrencyProcessors.Add (TotalCurrencyProcessor);
        }

        void OnDestroy ()
        {
            EventController.HatFlyDownProcessors.Remove (HatFlyDownProcessor);
            EventController.EnemyKilledProcessors.Remove (EnemyKilledProcessor);
            EventController.TotalCurrencyProcessors.Remove (TotalCurrencyProcessor);
        }

        void HatFlyDownProcessor (AbstractItemBuff hatBuff)
        {
            // Fly-downs of other hat buffs are ignored.
            if (hatBuff != this)
            {
                return;
            }

            EffectOn ();

            var character = Global.Instance.Character;
            // Recorded before the kills and the weapon spawn, so the character can be returned to
            // this animation afterwards.
            Unit.MainAnimationState cachedAnimationState = character.CurAnimationState;
            int cachedExchangedAnimationState = character.ExchangedAnimationState;
            int cachedExchangedAnimationType = character.ExchangedAnimationType;

            // Loops over a copy, so the collection can change while enemies die.
            foreach (var interactiveObject in Global.Instance.AllInteractiveObjects.ToList ())
            {
                var enemy = interactiveObject as Enemy;
                if (enemy != null && character.IsInHitRangeWithoutChainingAndThrowing (enemy))
                {
                    enemy.Die (character, Scoring.HitType.SkillCast);
                }
            }

            Weapon.SpawnWeapon (Profile.GivenWeapon, character);
            character.SetAnimationNonExchanged (cachedAnimationState, cachedExchangedAnimationState,
                cachedExchangedAnimationType, false, true);
        }

        void EnemyKilledProcessor (Enemy enemy, ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
        {
            // Random.value lies in 0..1, so a chance of 0.25 succeeds on about one kill in four.
            if (enemy.Type == Unit.UnitType.SubBoss && Random.value < Profile.CurrencyChance.Value)
            {
                _currencyGained++;
            }
        }

        float TotalCurrencyProcessor (CurrencyInfo totalCurrency)
        {
            return totalCurrency.Type == Profile.CurrencyChance.Type ? totalCurrency.Value + _currencyGained : totalCurrency.Value;
        }
    }
}
