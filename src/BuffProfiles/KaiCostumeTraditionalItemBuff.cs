using JetBrains.Annotations;
using UniversalLib;

namespace BuffProfiles
{
	/// <summary>
	/// Shield buff that absorbs the first InvunerableHitsCount hits of a run; gold is scaled by the
	/// profile's multiplier.
	/// </summary>
	public class KaiCostumeTraditionalItemBuff : ShieldedItemBuffBase<KaiCostumeTraditionalItemBuffProfile>
	{
		private int _absorbedHits;

		protected override bool AllowHit
		{
			get { return _absorbedHits >= Profile.InvunerableHitsCount; }
		}

		protected override void Awake()
		{
			base.Awake();
			EventController.TotalCurrencyProcessors.Add(ProcessTotalCurrency);
		}

		private void Start()
		{
			// Buffs made before the character exists are replaced when it is created.
			if (!AllowHit && Character != null)
			{
				StartShieldEffects();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			EventController.TotalCurrencyProcessors.Remove(ProcessTotalCurrency);
		}

		protected override bool AllowHitCharacterProcessor([NotNull] IInteractiveObject attacker)
		{
			// The base call blocks the hit while hits remain; the count goes up only after it, so
			// the last absorbed hit is still blocked. Update then removes the shield.
			var allowHit = base.AllowHitCharacterProcessor(attacker);
			if (!allowHit)
			{
				_absorbedHits++;
			}
			return allowHit;
		}

		private float ProcessTotalCurrency([NotNull] CurrencyInfo totalCurrency)
		{
			return totalCurrency.Type == Profile.CurrencyMultiplier.Type
				? totalCurrency.Value * Profile.CurrencyMultiplier.Value
				: totalCurrency.Value;
		}
	}
}
