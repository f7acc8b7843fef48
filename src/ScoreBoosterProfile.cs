/*
 * Score booster profile: it marks its consumable as ScoreMultiplier and creates a ScoreBooster
 * that is bound to this profile.
 */
using UniversalLib;

/// <summary>
/// Multiplies the score: ScoreMultiplier[Level - 1].
/// </summary>
public class ScoreBoosterProfile : AbstractBoosterProfile
{
    /// <summary>
    /// Empty by default, so it needs one entry for each level the booster can have.
    /// </summary>
    public float[] ScoreMultiplier = new float[0];

    public ScoreBoosterProfile()
    {
        ConsumableType = ConsumableType.ScoreMultiplier;
    }

    public override AbstractBooster CreateBooster()
    {
        return CreateBooster<ScoreBooster, ScoreBoosterProfile>(this);
    }
}
