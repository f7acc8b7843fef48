/// <summary>
/// Multiplies the silver earned: SilverMultiplier[Level - 1].
/// </summary>
public class GetRichBoosterProfile : AbstractBoosterProfile
{
    public float[] SilverMultiplier = new float[0];

    public override AbstractBooster CreateBooster()
    {
        return CreateBooster<GetRichBooster, GetRichBoosterProfile>(this);
    }
}
