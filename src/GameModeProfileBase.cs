/*
 * Base for all mode profiles. Each subclass names its mode component type and objectives category,
 * and this class attaches that component and initializes it from the profile.
 */
using System;
using UnityEngine;

public abstract class GameModeProfileBase : ScriptableObject, IGameModeProfile
{
    public Color UITint = Color.white;
    public CriticalDeathMapProfile CriticalDeathMap;

    public Material MedalMaterial;
    public abstract Type GameModeType { get; }

    public virtual bool IsAvaliable
    {
        get
        {
            return true;
        }
    }

    public abstract LevelObjectives.GameMode ObjectivesType { get; }

    /// <summary>
    /// Returns null when the object is missing. The added component is destroyed, and null is
    /// returned, when it is not an AbstractGameMode or when Init rejects this profile.
    /// </summary>
    public virtual AbstractGameMode CreateAndAttachMode(GameObject gameObject)
    {
        if (gameObject == null)
        {
            return null;
        }

        var component = gameObject.AddComponent(GameModeType);
        var abstractGameMode = component as AbstractGameMode;
        if (abstractGameMode == null || !abstractGameMode.Init(this))
        {
            Destroy(component);
            return null;
        }

        return abstractGameMode;
    }

    public abstract string IconName { get; }
    public abstract bool IsSkillsAllowed { get; }
    public abstract bool IsCombosAllowed { get; }
    public abstract bool IsSlideAllowed { get; }
}
