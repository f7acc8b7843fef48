/*
 * Shielded costume buff that appends the profile's extra combos, scales flawless duration by
 * FlawlessTimeMultiplier, and grants a one-time last-hit rescue. If a hit arrives while the
 * character's Health is exactly 1 and the rescue is unused, AllowHit turns false for that hit and
 * every Enemy among the interactive objects dies as a skill-cast kill by the character. Any other
 * hit sets AllowHit true, and the flag is always set before the base processor runs.
 */
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace BuffProfiles
{
    public class GirlCostumeEnforcerItemBuff : ShieldedItemBuffBase<GirlCostumeEnforcerItemBuffProfile>
    {
        private bool _lastHitProtectionUsed;
        private bool _allowHit;

        protected override bool AllowHit
        {
            get { return _allowHit; }
        }

        protected override void Awake ()
        {
            base.Awake ();
            EventController.AvailableCombosProcessors.Add (ProcessCombos);
            EventController.FlawlessDurationProcessors.Add (FlawlessDurationProcessor);
        }

        protected override void OnDestroy ()
        {
            base.OnDestroy ();
            EventController.AvailableCombosProcessors.Remove (ProcessCombos);
            EventController.FlawlessDurationProcessors.Remove (FlawlessDurationProcessor);
        }

        ComboProfile[] ProcessCombos (ComboProfile[] combos)
        {
            // The given combos stay first and a new array is returned.
            return combos.Concat (Profile.AditionalCombos).ToArray ();
        }

        float FlawlessDurationProcessor (float duration)
        {
            return duration * Profile.FlawlessTimeMultiplier;
        }

        protected override bool AllowHitCharacterProcessor (IInteractiveObject attacker)
        {
            var character = Global.Instance.Character;
            // The rescue fires at most once per component, so later hits at 1 health pass through.
            if (_lastHitProtectionUsed || character.Health != 1)
            {
                _allowHit = true;
                return base.AllowHitCharacterProcessor (attacker);
            }

            _lastHitProtectionUsed = true;
            _allowHit = false;

            // Loops over a copy, so enemies leaving the collection as they die cannot disturb the
            // enumeration.
            foreach (var interactiveObject in Global.Instance.AllInteractiveObjects.ToList ())
            {
                var enemy = interactiveObject as Enemy;
                if (enemy != null)
                {
                    enemy.Die (character, Scoring.HitType.SkillCast);
                }
            }

            return base.AllowHitCharacterProcessor (attacker);
        }
    }
}
