/*
 * Gives the main character the profile's katana and keeps a deflection buff on them while it is in
 * hand. Awake and OnDestroy register and unregister the grab handler. A grab of the katana waits
 * for battle start and then creates the buff. Update tears the buff down once the current weapon
 * changes.
 */
using System.Collections;
using UnityEngine;

namespace BuffProfiles
{
	public class KaiAccessoryDualKatanasItemBuff : ItemBuffBase<KaiAccessoryDualKatanasItemBuffProfile>
	{
		private Weapon _weapon;

		private Weapon _character;

		private AbstractBuff buff;

		protected bool active;

		private void Awake()
		{
			EventController.WeaponGrabbedProcessors.Add(WeaponGrabbedProcessor);
		}

		private void OnDestroy()
		{
			EventController.WeaponGrabbedProcessors.Remove(WeaponGrabbedProcessor);
		}

		private IEnumerator Start()
		{
			yield return null;
			// Spawning is skipped when a weapon mode or defender mode instance exists.
			if (WeaponMode.Instance == null && DefenderMode.Instance == null)
			{
				_weapon = Weapon.SpawnWeapon(Profile.Katana, Global.Instance.Character, putInHand: true);
			}
		}

		private void WeaponGrabbedProcessor(Weapon weapon, Unit unit)
		{
			MainCharacter character = Global.Instance.Character;
			// Only one buff at a time; RemoveBuff clears it, so a later grab can create it again.
			if (unit == character && weapon.Profile == Profile.Katana && !(buff != null))
			{
				StartCoroutine(CreateBuff(weapon));
			}
		}

		private IEnumerator CreateBuff(Weapon weapon)
		{
			while (!Global.IsBattleStarted)
			{
				yield return null;
			}
			active = true;
			_weapon = weapon;
			buff = Profile.LesserDeflection.CreateBuff(Global.Instance.Character.gameObject, this, instantStart: false);
		}

		private void Update()
		{
			if (active && _weapon != Character.CurrentWeapon)
			{
				RemoveBuff();
			}
		}

		private void RemoveBuff()
		{
			active = false;
			buff.Stop();
			buff.CallDestroy();
			buff = null;
			_weapon = null;
		}
	}
}
