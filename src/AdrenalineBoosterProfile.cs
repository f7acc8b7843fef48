using UniversalLib;

/// <summary>
/// Scales the kill count every skill needs: KillCountMultiplier[Level - 1].
/// </summary>
public class AdrenalineBoosterProfile : AbstractBoosterProfile
{
    public float[] KillCountMultiplier = new float[0];

    public AdrenalineBoosterProfile()
    {
        ConsumableType = ConsumableType.SlowTime;
    }

    public override AbstractBooster CreateBooster()
    {
        return CreateBooster<AdrenalineBooster, AdrenalineBoosterProfile>(this);
    }
}
