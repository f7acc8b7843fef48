using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Parallax background of a level: layers from far to near, custom background objects, the
/// camera colour, the material event the background stands for and the effect it starts.
/// </summary>
public class LevelBackgroundProfile : ScriptableObject
{
    public List<Layer> Layers = new List<Layer>();
    public List<CustomBackgroundInfo> CustomBackgrounds = new List<CustomBackgroundInfo>();
    public Color BackgroundColor = Color.black;
    public CommonMaterialPropertiesMap.EventTypeMap.EventType DefaultBackType = CommonMaterialPropertiesMap.EventTypeMap.EventType.None;
    public FxEventMapProfile.FxEvent StartFxEvent = FxEventMapProfile.FxEvent.None;

    /// <summary>
    /// One horizontal strip of the background. Top and Bottom are fractions of the view height at
    /// Depth; with FixHeight the strip keeps FixedHeight and FixedY instead.
    /// </summary>
    [Serializable]
    public class Layer
    {
        public enum LayerType
        {
            Static,
            BackgroundOpaque,
            BackgroundOpaqueNoAlpha,
            WinterChill,
            WingsOfThePoenix
        }

        public LayerType Type;
        public Sprite ImageSprite;
        public Sprite AlphaMaskSprite;
        public Sprite BlinkSprite;
        public float Top = 1f;
        public float Bottom;
        public float Depth;
        public float ShiftScale = 1f;
        public bool FixHeight;
        public float FixedHeight;
        public float FixedY;
        /// <summary>
        /// One entry a scene mode, indexed by the SceneMode value.
        /// </summary>
        public SceneModeProperties[] ModeProperties = Enum.GetValues(typeof(CommonMaterialPropertiesMap.SceneTypeMap.SceneMode))
            .Cast<CommonMaterialPropertiesMap.SceneTypeMap.SceneMode>()
            .Select(m => new SceneModeProperties())
            .ToArray();
        public List<SnappedBackgroundInfo> SnappedBackgrounds = new List<SnappedBackgroundInfo>();

        /// <summary>
        /// Width over height of the image sprite, 1 without one.
        /// </summary>
        public float AspectRatio
        {
            get
            {
                if (ImageSprite == null || ImageSprite.rect.height == 0f)
                {
                    return 1f;
                }

                return ImageSprite.rect.width / ImageSprite.rect.height;
            }
        }
    }

    /// <summary>
    /// Shader values of a layer in one scene mode.
    /// </summary>
    [Serializable]
    public class SceneModeProperties
    {
        public Color FillColor = Color.white;
        public float FillColorPower;
        public Color ShadeColor = Color.white;
        public float ShadeColorPower;
        public float Lumination = 1f;
        public float Contrast = 1f;
    }

    /// <summary>
    /// A prefab placed at a fixed distance from the camera.
    /// </summary>
    [Serializable]
    public class CustomBackgroundInfo
    {
        public string BackgroundObjectPath;
        public Vector3 CameraDistance;
        public Vector3 Scale = Vector3.one;
        public float ShiftScale = 1f;
    }

    /// <summary>
    /// A prefab pinned to a layer at a position in the layer's UV space.
    /// </summary>
    [Serializable]
    public class SnappedBackgroundInfo
    {
        public string ObjectPath;
        public Vector3 UvPosition;
        public float RelativeZ;
        public Vector3 Scale = Vector3.one;
    }
}
