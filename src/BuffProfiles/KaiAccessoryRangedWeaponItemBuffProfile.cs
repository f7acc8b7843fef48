/*
 * Names a weapon and an extra throw count for its buff component, which Create adds and
 * initializes.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace BuffProfiles
{
	public class KaiAccessoryRangedWeaponItemBuffProfile : ItemBuffProfile
	{
		/// <summary>
		/// Assets saved under the older field name still load into Weapon.
		/// </summary>
		[FormerlySerializedAs("Bow")]
		public WeaponProfile Weapon;

		public int AditionalThrows;

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiAccessoryRangedWeaponItemBuff result = container.AddComponent<KaiAccessoryRangedWeaponItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
