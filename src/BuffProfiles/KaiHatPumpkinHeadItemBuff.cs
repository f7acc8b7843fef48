/*
 * Shield item buff that refuses every hit coming from a Projectile and lets other attackers
 * through.
 */
using JetBrains.Annotations;

namespace BuffProfiles
{
	public class KaiHatPumpkinHeadItemBuff : ShieldedItemBuffBase<KaiHatPumpkinHeadItemBuffProfile>
	{
		private bool _allowHit;

		protected override bool AllowHit
		{
			get
			{
				return _allowHit;
			}
		}

		protected override bool AllowHitCharacterProcessor([NotNull] IInteractiveObject attacker)
		{
			// This must be set before calling the base method, which reads AllowHit both to decide
			// the hit and to trigger the deflection effect.
			_allowHit = !(attacker is Projectile);
			return base.AllowHitCharacterProcessor(attacker);
		}
	}
}
