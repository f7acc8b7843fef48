/*
 * Holds an editable copy of a background's layer list and custom-background list, and moves both
 * between a LevelBackgroundProfile asset and this component. CheckProfile pulls the lists from the
 * profile only when a different profile has been assigned. SaveLayersToProfile and SaveProfile
 * push the lists back by reference, so afterwards the component and the profile share the same
 * list objects. Scene mode changes are forwarded to the sibling LevelBackground that
 * RequireComponent keeps on the same object.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(LevelBackground))]
public class BackgroundBuilder : MonoBehaviour
{
    private CommonMaterialPropertiesMap.SceneTypeMap.SceneMode _sceneMode;

    public CommonMaterialPropertiesMap.SceneTypeMap.SceneMode SceneMode
    {
        get { return _sceneMode; }
        set
        {
            // Setting the same value returns early, so the LevelBackground is only touched on a
            // real change.
            if (value == _sceneMode)
                return;

            _sceneMode = value;
            if (Background != null)
                Background.SceneMode = _sceneMode;
        }
    }

    public LevelBackgroundProfile BackgroundProfile;
    public LevelBackgroundProfile PrevBackgroundProfile { get; private set; }

    public List<LevelBackgroundProfile.Layer> Layers = new List<LevelBackgroundProfile.Layer>();
    public List<LevelBackgroundProfile.CustomBackgroundInfo> CustomBackgrounds = new List<LevelBackgroundProfile.CustomBackgroundInfo>();

    private LevelBackground _background;

    public LevelBackground Background
    {
        get
        {
            // Looks up the sibling LevelBackground on first access and caches it.
            return (_background ?? (_background = GetComponent<LevelBackground>()));
        }
    }

    public void SaveLayersToProfile()
    {
        if (BackgroundProfile == null) return;

        BackgroundProfile.Layers = Layers;
        BackgroundProfile.CustomBackgrounds = CustomBackgrounds;
    }

    public void CheckProfile()
    {
        // PrevBackgroundProfile records which profile the lists were last taken from. The
        // comparison is by reference, so reassigning the same profile keeps unsaved edits in
        // Layers.
        if (BackgroundProfile == PrevBackgroundProfile) return;

        PrevBackgroundProfile = BackgroundProfile;
        if (PrevBackgroundProfile != null && PrevBackgroundProfile.Layers != null)
        {
            Layers = PrevBackgroundProfile.Layers;
            CustomBackgrounds = PrevBackgroundProfile.CustomBackgrounds == null
                ? new List<LevelBackgroundProfile.CustomBackgroundInfo>()
                : PrevBackgroundProfile.CustomBackgrounds;
        }
        else
        {
            // With no profile, or a profile without layers, both lists start empty rather than
            // null.
            Layers = new List<LevelBackgroundProfile.Layer>();
            CustomBackgrounds = new List<LevelBackgroundProfile.CustomBackgroundInfo>();
        }   
    }

    public void SaveProfile()
    {
        // Unlike SaveLayersToProfile, this also marks the current profile as loaded, so a
        // following CheckProfile does not reload its lists.
        PrevBackgroundProfile = BackgroundProfile;
        if (BackgroundProfile == null) return;

        BackgroundProfile.Layers = Layers;
        BackgroundProfile.CustomBackgrounds = CustomBackgrounds;
    }
}
