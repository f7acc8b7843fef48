/*
 * Builds a lookup from each hit type to the configs that list it, in the asset's config order.
 */
using System.Collections.Generic;

public class HitReactionMapProfileDictionary
{
	public Dictionary<Unit.HitType, List<HitReactionMapProfile.HitActionConfig>> ReactionMap = new Dictionary<Unit.HitType, List<HitReactionMapProfile.HitActionConfig>>();

	public HitReactionMapProfileDictionary(HitReactionMapProfile profile)
	{
		// A null or destroyed profile, by Unity's overloaded equality, leaves ReactionMap empty.
		if (!(profile == null))
		{
			foreach (HitReactionMapProfile.HitActionConfig hitConfig in profile.HitConfigs)
			{
				foreach (Unit.HitType hit in hitConfig.Hits)
				{
					// A config that lists a hit type twice is added to that list twice.
					Utils.GetOrCreate(ReactionMap, hit).Add(hitConfig);
				}
			}
		}
	}
}
