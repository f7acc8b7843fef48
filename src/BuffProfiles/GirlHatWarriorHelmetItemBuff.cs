/*
 * Adds currency found on kills to the currency totals. OnEnemyKilled counts pieces found, and
 * ProcessTotalCurrency adds that count when totals are taken; Awake registers both handlers with
 * EventController, and OnDestroy removes them.
 */
using JetBrains.Annotations;
using UniversalLib;
using UnityEngine;

namespace BuffProfiles
{
	public class GirlHatWarriorHelmetItemBuff : ItemBuffBase<GirlHatWarriorHelmetItemBuffProfile>
	{
		/// <summary>
		/// Pieces found while this component exists; never above MaxExtraCurrency.
		/// </summary>
		private int _currencyReceived;

		private void Awake()
		{
			EventController.EnemyKilledProcessors.Add(OnEnemyKilled);
			EventController.TotalCurrencyProcessors.Add(ProcessTotalCurrency);
		}

		private void OnDestroy()
		{
			EventController.EnemyKilledProcessors.Remove(OnEnemyKilled);
			EventController.TotalCurrencyProcessors.Remove(ProcessTotalCurrency);
		}

		/// <summary>
		/// Every kill rolls the chance until MaxExtraCurrency pieces are found in this run.
		/// </summary>
		private void OnEnemyKilled([NotNull] Enemy enemy, ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
		{
			if (_currencyReceived < Profile.MaxExtraCurrency && Random.value < Profile.CurrencyChancePerKill.Value)
			{
				_currencyReceived++;
				EffectOn();
			}
		}

		private float ProcessTotalCurrency([NotNull] CurrencyInfo totalCurrency)
		{
			// Only totals of the chance's currency type get the pieces, so 10 with 2 found gives
			// 12; other types pass through unchanged.
			return totalCurrency.Type == Profile.CurrencyChancePerKill.Type
				? totalCurrency.Value + _currencyReceived
				: totalCurrency.Value;
		}
	}
}
