using UniversalLib;

/// <summary>
/// Slows everything by TimeFactor for SlowDuration[Level - 1] seconds after the character is hurt.
/// </summary>
public class PainkillerBoosterProfile : AbstractBoosterProfile
{
    public float[] SlowDuration = new float[0];
    public float TimeFactor = 0.5f;

    public PainkillerBoosterProfile()
    {
        ConsumableType = ConsumableType.DamageBlock;
    }

    public override AbstractBooster CreateBooster()
    {
        return CreateBooster<PainkillerBooster, PainkillerBoosterProfile>(this);
    }
}
