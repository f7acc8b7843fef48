/*
 * Scene-wide lookup from unit type to a set of effect materials, loaded from a MaterialMapProfile
 * asset in Resources. Start publishes the component as Instance and fills the dictionary. Before
 * that, or when the asset is missing, every lookup returns null. The two-key indexer first finds
 * the container for the unit type, then picks one of its materials by MaterialType.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitMaterialUtility : MonoBehaviour
{
    public enum MaterialType
    {
        Origin,
        ThunderStorm,
        WinterChill,
        WingsOfThePhoenix,
        KiStrikes,
        LesserDeflection,
        FrostRay,
        LethalBlow
    }

    public static UnitMaterialUtility Instance { get; private set; }

    /// <summary>
    /// Holds one container per unit type and is filled only by LoadMaterialMap.
    /// </summary>
    private readonly Dictionary<Unit.UnitType, MaterialMapProfile.MaterialContainer> _materialDictionary = new Dictionary<Unit.UnitType, MaterialMapProfile.MaterialContainer>();

    public MaterialMapProfile.MaterialContainer this[Unit.UnitType enemyType]
    {
        get
        {
            // Unknown types give null instead of throwing.
            return _materialDictionary.ContainsKey(enemyType) ? _materialDictionary[enemyType] : null;
        }
    }
    public Material this[Unit.UnitType enemyType, MaterialType materialType]
    {
        get
        {
            MaterialMapProfile.MaterialContainer container = this[enemyType];

            if (container == null)
            {
                return null;
            }

            // Values outside the declared MaterialType members fall through to default and return
            // null.
            switch (materialType)
            {
                case MaterialType.Origin: return container.OriginMaterial;
                case MaterialType.ThunderStorm: return container.ThunderStormMaterial;
                case MaterialType.WingsOfThePhoenix: return container.WingsOfThePhoenixMaterial;
                case MaterialType.WinterChill: return container.WinterChillMaterial;
                case MaterialType.KiStrikes: return container.KiStrikesMaterial;
                case MaterialType.LesserDeflection: return container.LesserDeflectionMaterial;
                case MaterialType.LethalBlow: return container.LethalBlowMaterial;
                case MaterialType.FrostRay: return container.FrostRay;
                default: return null;
            }
        }
    }

    void Start()
    {
        // Instance is set only here in Start, so code running in Awake sees it unset.
        Instance = this;
        LoadMaterialMap();
    }

    void OnDestroy()
    {
        // Only the current instance clears the static, so destroying an older duplicate does not
        // erase a newer one.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void LoadMaterialMap()
    {
        // Cleared first so a reload leaves no stale types.
        _materialDictionary.Clear();
        MaterialMapProfile materialMapProfile = Resources.Load<MaterialMapProfile>("DesignData/MaterialMap/MaterialMapProfile");

        if (materialMapProfile == null)
        {
            return;
        }

        foreach (var currentMaterialContainer in materialMapProfile.MaterialDictionary)
        {
            // When the profile lists a type twice, the later container replaces the earlier one.
            if (!_materialDictionary.ContainsKey(currentMaterialContainer.EnemyType))
            {
                _materialDictionary.Add(currentMaterialContainer.EnemyType, currentMaterialContainer);
            }
            else
            {
                _materialDictionary[currentMaterialContainer.EnemyType] = currentMaterialContainer;
            }
        }
    }
}
