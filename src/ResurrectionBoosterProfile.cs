using UniversalLib;

/// <summary>
/// Revives the character once it dies; ResurrectionTypes[Level - 1] says with how much health.
/// </summary>
public class ResurrectionBoosterProfile : AbstractBoosterProfile
{
    public enum ResurrectionType
    {
        None,
        OneHit,
        TwoHit,
        ThreeHit,
        FullHealth,
        FullHealthTwice
    }

    public ResurrectionType[] ResurrectionTypes = new ResurrectionType[0];

    public ResurrectionBoosterProfile()
    {
        ConsumableType = ConsumableType.Resurrection;
    }

    public override AbstractBooster CreateBooster()
    {
        return CreateBooster<ResurrectionBooster, ResurrectionBoosterProfile>(this);
    }
}
