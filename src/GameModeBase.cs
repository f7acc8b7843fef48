/*
 * Base class for game modes, typed by their profile class. Init clones a matching profile, and
 * Start runs Reset to set up the combat GUI. Erase puts the GUI back and destroys the component.
 * Derived modes extend these steps by overriding them and calling the base.
 */
using UnityEngine;

public abstract class GameModeBase<T> : AbstractGameMode
where T : GameModeProfileBase
{
    #region Constructors

    protected GameModeBase()
    {
    }

    #endregion

    #region Properties

    public T Profile { get; protected set; }

    public override GameModeProfileBase BaseProfile
    {
        get { return Profile; }
    }

    public override Color UITint
    {
        get { return Profile.UITint; }
    }

    public override bool IsStartGameMode { get; set; }

    public override CommonMaterialPropertiesMap.SceneTypeMap.SceneMode SceneMode
    {
        get
        {
            return CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.Basic;
        }
    }

    public override string IconName
    {
        get { return Profile.IconName; }
    }

    public override bool IsLevelObjectivesComplete
    {
        get { return !Global.Instance.AliveHostilesExists; }
    }

    public override bool Init(GameModeProfileBase profile)
    {
        // A profile of any other type is rejected with false, and Profile is left unchanged.
        if (!(profile is T))
            return false;

        // Instantiate clones the profile object, so changes made through Profile don't touch the
        // object that was passed in.
        Profile = (T)Instantiate(profile);

        return Profile != null;
    }

    public override void Erase()
    {
        CombatSceneGuiMap.Instance.UnshadeUI();
        CombatSceneGuiMap.Instance.SetHealthGui(true);
        CombatSceneGuiMap.Instance.ShowSkills();
        CombatSceneGuiMap.Instance.HideBossGui();
        CombatSceneGuiMap.Instance.SetTimedModeGui(false);

        Destroy(this);
    }

    #endregion

    #region Methods

    protected virtual void Start()
    {
        // Reset is virtual, so a derived mode's own Reset runs here at startup.
        Reset();
    }

    protected virtual void Update()
    {
    }

    public override void Reset()
    {
        CombatSceneGuiMap.Instance.ShadeUI();
        CombatSceneGuiMap.Instance.SetHealthGui(true);
        CombatSceneGuiMap.Instance.ShowSkills();
        CombatSceneGuiMap.Instance.HideBossGui();
        CombatSceneGuiMap.Instance.SetTimedModeGui(false);
    }

    public override bool CheckKillForCounter(IInteractiveObject interactiveObject)
    {
        // Modes that count kills override this method. The base version logs an error and still
        // reports the kill as counted.
        UnityEngine.Debug.LogError("GameModeBase.CheckKillForCounter should not be called");

        return true;
    }

    public override void SetLevel(LevelScenario scenario)
    {

    }

    #endregion
}
