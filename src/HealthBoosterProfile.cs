/*
 * Profile of the start-up health consumable; CreateBooster has the generic base helper build a
 * HealthBooster from this profile.
 */
using UniversalLib;

/// <summary>
/// Adds health to the character: AditionalHealth[Level - 1].
/// </summary>
public class HealthBoosterProfile : AbstractBoosterProfile
{
    /// <summary>
    /// One entry per level: Level 3 reads entry 2.
    /// </summary>
    public int[] AditionalHealth = new int[0];

    public HealthBoosterProfile()
    {
        ConsumableType = ConsumableType.StartUpHealth;
    }

    public override AbstractBooster CreateBooster()
    {
        return CreateBooster<HealthBooster, HealthBoosterProfile>(this);
    }
}
