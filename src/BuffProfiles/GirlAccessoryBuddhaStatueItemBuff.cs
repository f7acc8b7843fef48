/*
 * Item buff that exposes its live component through the static Instance and carries a public
 * ResurrectionUsed flag.
 */
using UniversalLib;
using UnityEngine;

namespace BuffProfiles
{
    public class GirlAccessoryBuddhaStatueItemBuff : ItemBuffBase<GirlAccessoryBuddhaStatueItemBuffProfile>
    {
        public static GirlAccessoryBuddhaStatueItemBuff Instance
        {
            get;
            private set;
        }

        public bool ResurrectionUsed;

        void Awake ()
        {
            Instance = this;
        }

        void OnDestroy ()
        {
            // Clears only its own registration, so destroying an older copy leaves a newer
            // Instance in place.
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
