using JetBrains.Annotations;
using UnityEngine;

namespace BuffProfiles
{
	/// <summary>
	/// Each hit on the character is evaded with EvasionChance, and an evaded hit shows the shield.
	/// </summary>
	public class KaiCostumePandaItemBuff : ShieldedItemBuffBase<KaiCostumePandaItemBuffProfile>
	{
		private bool _allowHit = true;

		protected override bool AllowHit
		{
			get { return _allowHit; }
		}

		protected override bool AllowHitCharacterProcessor([NotNull] IInteractiveObject attacker)
		{
			// Rolled before the base call, which reads AllowHit to decide the effect and the result.
			_allowHit = Random.value >= Profile.EvasionChance;
			return base.AllowHitCharacterProcessor(attacker);
		}
	}
}
