/*
 * Tracks how many resurrections remain, starting from the profile's type for the booster's level.
 * Instance exposes the most recently awakened booster.
 */
using UnityEngine;

public class ResurrectionBooster : BoosterBase<ResurrectionBoosterProfile>
{
    public static ResurrectionBooster Instance { get; private set; }

    public ResurrectionBoosterProfile.ResurrectionType ResurrectionType { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public override void Init(ResurrectionBoosterProfile profile)
    {
        base.Init(profile);

        ResurrectionType = profile.ResurrectionTypes[Level - 1];
    }

    public void OnResurrected()
    {
        // Each resurrection steps the type down: FullHealthTwice becomes FullHealth, and
        // FullHealth or any other type becomes None, so FullHealthTwice allows two uses and
        // FullHealth one.
        switch (ResurrectionType)
        {
            case ResurrectionBoosterProfile.ResurrectionType.FullHealthTwice:
                ResurrectionType = ResurrectionBoosterProfile.ResurrectionType.FullHealth;
                break;
            default:
                ResurrectionType = ResurrectionBoosterProfile.ResurrectionType.None;
                break;
        }
    }

    protected void OnDestroy()
    {
        if(Instance == this)
            Instance = null;
    }
}
