using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The materials of each unit type, one for every look a skill or game mode gives it (Resources
/// "DesignData/MaterialMap/MaterialMapProfile"). A later entry for the same type wins.
/// </summary>
public class MaterialMapProfile : ScriptableObject
{
    public List<MaterialContainer> MaterialDictionary = new List<MaterialContainer>();

    [Serializable]
    public class MaterialContainer
    {
        public Unit.UnitType EnemyType;
        public Material OriginMaterial;
        public Material ThunderStormMaterial;
        public Material WingsOfThePhoenixMaterial;
        public Material WinterChillMaterial;
        public Material KiStrikesMaterial;
        public Material LesserDeflectionMaterial;
        public Material LethalBlowMaterial;
        public Material FrostRay;
    }
}
