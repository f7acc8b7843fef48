/*
 * Shielded costume buff that opens an invulnerability window whenever a ComboController starts a
 * buff. Each such start stamps the current CharacterTime and starts the shield effects, which
 * Start also starts once.
 */
using UnityEngine;

namespace BuffProfiles
{
    public class GirlCostumeTraditionalItemBuff : ShieldedItemBuffBase<GirlCostumeTraditionalItemBuffProfile>
    {
        /// <summary>
        /// Set far in the past, so hits are allowed until the first combo buff.
        /// </summary>
        private float _invulnerabilityStartTime = -999;

        protected override bool AllowHit
        {
            // Example: with a duration of 2 and a combo buff at time 10, hits stay blocked until
            // CharacterTime passes 12, and at exactly 12 they are still blocked.
            get { return _invulnerabilityStartTime + Profile.InvulnerabilityDuration < TimeWarpContoller.Instance.CharacterTime; }
        }

        protected override void Awake ()
        {
            base.Awake ();
            EventController.BuffStartedProcessors.Add (BuffStartedProcessor);
        }

        private void Start()
        {
            StartShieldEffects();
        }

        protected override void OnDestroy ()
        {
            base.OnDestroy ();
            EventController.BuffStartedProcessors.Remove (BuffStartedProcessor);
        }

        void BuffStartedProcessor (AbstractBuff abstractBuff)
        {
            if (abstractBuff.BuffStarter is ComboController)
            {
                _invulnerabilityStartTime = TimeWarpContoller.Instance.CharacterTime;

                StartShieldEffects ();
            }
        }
    }
}
