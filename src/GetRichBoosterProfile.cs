/*
 * Profile of the gold multiplier consumable; CreateBooster has the generic base helper build a
 * GetRichBooster from this profile.
 */
using UniversalLib;

/// <summary>
/// Multiplies the silver earned: SilverMultiplier[Level - 1].
/// </summary>
public class GetRichBoosterProfile : AbstractBoosterProfile
{
    /// <summary>
    /// One entry per level: Level 2 reads entry 1.
    /// </summary>
    public float[] SilverMultiplier = new float[0];

    public GetRichBoosterProfile()
    {
        ConsumableType = ConsumableType.GoldMultiplier;
    }

    public override AbstractBooster CreateBooster()
    {
        return CreateBooster<GetRichBooster, GetRichBoosterProfile>(this);
    }
}
