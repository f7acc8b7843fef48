/*
 * Profile asset holding an invulnerability duration, 5 by default; Create adds its buff component
 * and initializes it with this profile.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace BuffProfiles
{
	public class KaiHatBandanaItemBuffProfile : ItemBuffProfile
	{
		/// <summary>
		/// Assets saved under the former field name still load into this field.
		/// </summary>
		[FormerlySerializedAs("InvunerabilityDuration")]
		public float InvulnerabilityDuration = 5f;

		public override AbstractItemBuff Create(GameObject container)
		{
			KaiHatBandanaItemBuff result = container.AddComponent<KaiHatBandanaItemBuff>();
			result.Init(this);
			return result;
		}
	}
}
