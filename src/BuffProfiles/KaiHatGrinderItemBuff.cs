/*
 * Shield item buff that opens an invulnerability window each time an enemy dies to a critical hit.
 * A later critical kill restarts the window from the current character time. StartShieldEffects
 * does nothing if the shield effects are already showing.
 */
using JetBrains.Annotations;

namespace BuffProfiles
{
	public class KaiHatGrinderItemBuff : ShieldedItemBuffBase<KaiHatGrinderItemBuffProfile>
	{
		private float _invulnerableTimeEnd;

		protected override bool AllowHit
		{
			get { return _invulnerableTimeEnd < TimeWarpContoller.Instance.CharacterTime; }
		}

		protected override void Awake()
		{
			base.Awake();
			EventController.EnemyKilledProcessors.Add(OnEnemyKilled);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			EventController.EnemyKilledProcessors.Remove(OnEnemyKilled);
		}

		private void OnEnemyKilled([NotNull] Enemy enemy, [NotNull] ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
		{
			if (isCriticalHit)
			{
				_invulnerableTimeEnd = TimeWarpContoller.Instance.CharacterTime + Profile.InvunerabilityDuration;
				StartShieldEffects();
			}
		}
	}
}
