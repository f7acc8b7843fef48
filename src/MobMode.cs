/// <summary>
/// Game mode with the base behavior, reporting the name "mob".
/// </summary>
public class MobMode : GameModeBase<MobModeProfile>
{
    public override string ModeName
    {
        get { return "mob"; }
    }
}
