/*
 * Katana is spawned at start and matched on grab; LesserDeflection is the buff kept on the
 * character while it is held.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class KaiAccessoryDualKatanasItemBuffProfile : ItemBuffProfile
	{
		public WeaponProfile Katana;

		public BuffProfile LesserDeflection;

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiAccessoryDualKatanasItemBuff result = container.AddComponent<KaiAccessoryDualKatanasItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
