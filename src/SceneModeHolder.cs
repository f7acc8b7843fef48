/// <summary>
/// One entry of a scene mode's holder list in MaterialController: who asked for the mode (null
/// for the background's default) and the settings of its event in that mode. The newest entry
/// gives the background its light.
/// </summary>
public class SceneModeHolder
{
    /// <summary>
    /// The backgrounds that hold a lumination or shade set here, so only those are reset.
    /// </summary>
    private static BackgroundSwitcher _luminatedBackground;
    private static BackgroundSwitcher _shadedBackground;

    private readonly CommonMaterialPropertiesMap.TargetTypeMap _targetTypeMap;

    public SceneModeHolder(object holder, CommonMaterialPropertiesMap.TargetTypeMap targetTypeMap)
    {
        Holder = holder;
        _targetTypeMap = targetTypeMap;
    }

    public object Holder { get; private set; }

    public bool UseLumination
    {
        get { return _targetTypeMap != null && _targetTypeMap.UseLumination; }
    }

    private bool UseShading
    {
        get { return _targetTypeMap != null && _targetTypeMap.UseShading; }
    }

    /// <summary>
    /// Sets the background's lumination and shade from this entry. useLumination tells whether any
    /// entry of the mode asks for a lumination: while one does, an entry without its own leaves the
    /// lumination as it is; when none does, the background goes back to its own.
    /// </summary>
    public void ApplySceneMode(bool useLumination)
    {
        if (CombatCamera.Instance == null || CombatCamera.Instance.BackgroundSwitchController == null)
        {
            return;
        }

        var background = CombatCamera.Instance.BackgroundSwitchController;
        if (UseLumination)
        {
            background.SetCustomLumination(_targetTypeMap.Lumination, _targetTypeMap.LuminationDuration);
            _luminatedBackground = background;
        }
        else if (!useLumination && _luminatedBackground == background)
        {
            background.ResetCustomLumination();
            _luminatedBackground = null;
        }

        if (UseShading)
        {
            background.SetCustomShading(_targetTypeMap.ShadeColor, _targetTypeMap.ShadingDuration);
            _shadedBackground = background;
        }
        else if (_shadedBackground == background)
        {
            background.ResetCustomShade();
            _shadedBackground = null;
        }
    }
}
