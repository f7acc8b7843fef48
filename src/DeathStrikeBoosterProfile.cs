using UniversalLib;

/// <summary>
/// Gives a chance to kill a sub-boss at once: SubbossInstantKillChances[Level - 1].
/// </summary>
public class DeathStrikeBoosterProfile : AbstractBoosterProfile
{
    public float[] SubbossInstantKillChances = new float[0];

    public DeathStrikeBoosterProfile()
    {
        ConsumableType = ConsumableType.CriticalShots;
    }

    public override AbstractBooster CreateBooster()
    {
        return CreateBooster<DeathStrikeBooster, DeathStrikeBoosterProfile>(this);
    }
}
