/*
 * Profile asset referencing two buff profiles; Create attaches the matching buff component to the
 * container and initializes it with this profile.
 */
using UnityEngine;

namespace BuffProfiles
{
	public class GirlAccessoryMagicCrystalItemBuffProfile : ItemBuffProfile
	{
		public BuffProfile LesserDeflection;

		public BuffProfile WingsOfPhoenix;

		public override AbstractItemBuff Create(GameObject container)
		{
			GirlAccessoryMagicCrystalItemBuff result = container.AddComponent<GirlAccessoryMagicCrystalItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
