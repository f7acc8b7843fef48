/*
 * Item buff with three effects wired through EventController. A weapon grab by the main character
 * opens a shield-backed invulnerability window. A kill by a big throwing weapon can add one unit
 * of currency by chance, and the total for that currency type is raised by the units gained.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace BuffProfiles
{
	public class KaiHatGeneralItemBuff : ShieldedItemBuffBase<KaiHatGeneralItemBuffProfile>
	{
		private int _currencyReceived;
		/// <summary>
		/// Starts at -1 so that AllowHit is already true at character time 0, before any weapon is
		/// grabbed.
		/// </summary>
		private float _invulnerableTimeEnd = -1;

		protected override bool AllowHit
		{
			get { return _invulnerableTimeEnd < TimeWarpContoller.Instance.CharacterTime; }
		}

		protected override void Awake()
		{
			base.Awake();
			EventController.TotalCurrencyProcessors.Add(ProcessTotalCurrency);
			EventController.EnemyKilledProcessors.Add(OnEnemyKilled);
			EventController.WeaponGrabbedProcessors.Add(OnWeaponGrabbed);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			EventController.TotalCurrencyProcessors.Remove(ProcessTotalCurrency);
			EventController.EnemyKilledProcessors.Remove(OnEnemyKilled);
			EventController.WeaponGrabbedProcessors.Remove(OnWeaponGrabbed);
		}

		private void OnWeaponGrabbed(Weapon weapon, [NotNull] Unit unit)
		{
			if (unit is MainCharacter)
			{
				_invulnerableTimeEnd = TimeWarpContoller.Instance.CharacterTime + Profile.InvunerabilityDuration;
				StartShieldEffects();
			}
		}

		private float ProcessTotalCurrency([NotNull] UniversalLib.CurrencyInfo totalCurrency)
		{
			return totalCurrency.Type == Profile.CurrencyChance.Type
				? totalCurrency.Value + _currencyReceived
				: totalCurrency.Value;
		}

		private void OnEnemyKilled([NotNull] Enemy enemy, [NotNull] ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
		{
			var projectile = killer as Projectile;

			// CurrencyChance.Value serves as the probability and is compared with Random.value,
			// which lies in 0 to 1. At 0.25, about one such kill in four adds a unit.
			if (projectile != null && projectile.ParentWeaponProfile.WeaponType == Weapon.WeaponType.ThrowingBig && Random.value < Profile.CurrencyChance.Value)
			{
				_currencyReceived++;
			}
		}
	}
}
