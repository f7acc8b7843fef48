using System.Collections;

namespace BuffProfiles
{
	/// <summary>
	/// Gives the profile's weapon at start, with AditionalThrows more throws than it usually has.
	/// </summary>
	public class KaiAccessoryRangedWeaponItemBuff : ItemBuffBase<KaiAccessoryRangedWeaponItemBuffProfile>
	{
		private IEnumerator Start()
		{
			// Waits one frame so Global and mode singletons exist before spawning.
			yield return null;
			// No weapon is given in weapon or defender modes, which hand out their own.
			if (WeaponMode.Instance != null || DefenderMode.Instance != null)
			{
				yield break;
			}

			var weapon = Weapon.SpawnWeapon(Profile.Weapon, Character);
			if (weapon == null)
			{
				yield break;
			}

			// Both counts get the throws, so the charges shown start full. HitCount 3 with 2 more
			// makes both 5.
			weapon.StartHitCount = weapon.HitCount = weapon.HitCount + Profile.AditionalThrows;
			EffectOn();
		}
	}
}
