/*
 * Shield item buff that opens a timed invulnerability window whenever an InternalReservesBuff
 * starts without IsRestoredHealth set. AllowHit is read by the base class and stays false until
 * the character time passes the stored end time.
 */
using JetBrains.Annotations;

namespace BuffProfiles
{
	public class KaiHatBandanaItemBuff : ShieldedItemBuffBase<KaiHatBandanaItemBuffProfile>
	{
		private float _invulnerableTimeEnd;

		protected override bool AllowHit
		{
			get { return _invulnerableTimeEnd < TimeWarpContoller.Instance.CharacterTime; }
		}

		protected override void Awake()
		{
			base.Awake();
			EventController.BuffStartedProcessors.Add(OnBuffStarted);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			EventController.BuffStartedProcessors.Remove(OnBuffStarted);
		}

		private void OnBuffStarted([NotNull] AbstractBuff buff)
		{
			var internalReservesBuff = buff as InternalReservesBuff;

			if (internalReservesBuff != null && !internalReservesBuff.IsRestoredHealth)
			{
				StartShieldEffects();
				// The end time is measured on the character clock, which is the same clock
				// AllowHit compares against.
				_invulnerableTimeEnd = TimeWarpContoller.Instance.CharacterTime + Profile.InvulnerabilityDuration;
			}
		}
	}
}
