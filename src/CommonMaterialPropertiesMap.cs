using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Material settings of the combat scene (Resources
/// "DesignData/MaterialProfiles/CommonMaterialPropertiesMap"): for every material event and scene
/// mode, one MaterialProfile a target object type and the light the background takes meanwhile.
/// The nested enums run from 0 to Count-1, because their values index lists.
/// </summary>
public class CommonMaterialPropertiesMap : ScriptableObject
{
    public List<EventTypeMap> EventTypeMaps = new List<EventTypeMap>();

    /// <summary>
    /// Finds the settings of the event in the scene mode, adding empty ones where the asset has
    /// none. The result always holds one material profile entry a target object type; missing
    /// entries are null and leave their objects as they are.
    /// </summary>
    public TargetTypeMap FindOrAddTargetTypeMap(EventTypeMap.EventType eventType, SceneTypeMap.SceneMode sceneMode)
    {
        var eventTypeMap = EventTypeMaps.FirstOrDefault(m => m != null && m.Type == eventType);
        if (eventTypeMap == null)
        {
            eventTypeMap = new EventTypeMap { Type = eventType };
            EventTypeMaps.Add(eventTypeMap);
        }

        var sceneTypeMap = eventTypeMap.SceneTypeMaps.FirstOrDefault(m => m != null && m.Mode == sceneMode);
        if (sceneTypeMap == null)
        {
            sceneTypeMap = new SceneTypeMap { Mode = sceneMode };
            eventTypeMap.SceneTypeMaps.Add(sceneTypeMap);
        }

        if (sceneTypeMap.TargetTypeMap == null)
        {
            sceneTypeMap.TargetTypeMap = new TargetTypeMap();
        }

        var targetTypeMap = sceneTypeMap.TargetTypeMap;
        if (targetTypeMap.MaterialProfiles == null)
        {
            targetTypeMap.MaterialProfiles = new List<MaterialProfile>();
        }

        var objectTypesCount = Enum.GetValues(typeof(TargetTypeMap.TargetObjectType)).Length;
        while (targetTypeMap.MaterialProfiles.Count < objectTypesCount)
        {
            targetTypeMap.MaterialProfiles.Add(null);
        }

        return targetTypeMap;
    }

    [Serializable]
    public class EventTypeMap
    {
        public enum EventType
        {
            None,
            CharacterDeath,
            CharacterDeathLight,
            CorpseThrow,
            EarthQuake,
            EnemyDeath,
            FlamingStrike,
            FrostRay,
            HeavenlySword,
            InternalReverses,
            KiStrikes,
            LesserDeflection,
            LesserDeflectionEnemy,
            LethalBlow,
            MountainDefault,
            WingsOfThePhoenix,
            WinterChill
        }

        public EventType Type;
        public List<SceneTypeMap> SceneTypeMaps = new List<SceneTypeMap>();
    }

    [Serializable]
    public class SceneTypeMap
    {
        public enum SceneMode
        {
            Basic,
            WeaponMode,
            ThunderstormDark,
            ThunderstormLight
        }

        public SceneMode Mode;
        public TargetTypeMap TargetTypeMap = new TargetTypeMap();
    }

    /// <summary>
    /// MaterialProfiles is indexed by TargetObjectType. With UseLumination or UseShading the
    /// background takes the given lumination or shade colour, blending over the durations.
    /// </summary>
    [Serializable]
    public class TargetTypeMap
    {
        public enum TargetObjectType
        {
            Enemy,
            Props,
            PlayerWeapon,
            EnemyWeapon,
            HeroSlash,
            EnemySlash
        }

        public List<MaterialProfile> MaterialProfiles = new List<MaterialProfile>();

        public bool UseLumination;
        public float Lumination = 1f;
        public float LuminationDuration;

        public bool UseShading;
        public Color ShadeColor = Color.white;
        public float ShadingDuration;
    }
}
