/*
 * Shielded item buff whose AllowHit is false only for projectiles from a ThrowingBig weapon, and
 * which makes each HeavenlySwordBuff that starts drop an additional weapon.
 * AllowHitCharacterProcessor recomputes _allowHit for the current attacker and then hands over to
 * the base processor. The BuffStarted hook is added in Awake and removed in OnDestroy, each after
 * the base call.
 */
namespace BuffProfiles
{
    public class GirlAccessoryChineseSwordItemBuff : ShieldedItemBuffBase<GirlAccessoryChineseSwordItemBuffProfile>
    {
        private bool _allowHit;

        protected override bool AllowHit
        {
            get { return _allowHit; }
        }

        protected override void Awake ()
        {
            base.Awake ();
            EventController.BuffStartedProcessors.Add (BuffStartedProcessor);
        }

        protected override void OnDestroy ()
        {
            base.OnDestroy ();
            EventController.BuffStartedProcessors.Remove (BuffStartedProcessor);
        }

        void BuffStartedProcessor (AbstractBuff abstractBuff)
        {
            var heavenlySwordBuff = abstractBuff as HeavenlySwordBuff;
            if (heavenlySwordBuff != null)
            {
                heavenlySwordBuff.DropAdditionalWeapon ();
            }
        }

        protected override bool AllowHitCharacterProcessor (IInteractiveObject attacker)
        {
            var projectile = attacker as Projectile;
            // Example: a non-projectile attacker gives true, a projectile with no parent profile
            // gives true, and a projectile whose parent profile is ThrowingBig gives false.
            _allowHit = projectile == null || projectile.ParentWeaponProfile == null ||
                        !(projectile.ParentWeaponProfile.WeaponType == Weapon.WeaponType.ThrowingBig);
            return base.AllowHitCharacterProcessor (attacker);
        }
    }
}
