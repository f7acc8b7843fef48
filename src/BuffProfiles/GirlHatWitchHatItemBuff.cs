using JetBrains.Annotations;
using UniversalLib;

namespace BuffProfiles
{
	public class GirlHatWitchHatItemBuff : ItemBuffBase<GirlHatWitchHatItemBuffProfile>
	{
		private void Awake()
		{
			EventController.TotalCurrencyProcessors.Add(ProcessTotalCurrency);
		}

		private void OnDestroy()
		{
			EventController.TotalCurrencyProcessors.Remove(ProcessTotalCurrency);
		}

		/// <summary>
		/// Totals are taken once, when the rewards are saved: after a won campaign battle, or at the
		/// end of an arena run, which pays for every stage it completed.
		/// </summary>
		private float ProcessTotalCurrency([NotNull] CurrencyInfo totalCurrency)
		{
			var survival = SurvivalController.Instance;
			var bonus = survival != null
				? Profile.CurrencyPerArenaStage * survival.TotalStagesPlayed
				: Profile.CurrencyPerCampaignBattle;

			if (totalCurrency.Type != bonus.Type || bonus.Value <= 0)
			{
				return totalCurrency.Value;
			}

			EffectOn();
			return totalCurrency.Value + bonus.Value;
		}
	}
}
