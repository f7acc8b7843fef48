using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How props drop into a fight: StartCount at the start, then one every NextObjectTimer seconds,
/// each between MinCharacterDistance and MaxCharacterDistance from the character, as fractions
/// of half the scene width.
/// </summary>
public class PropsSpawnProfile : ScriptableObject
{
    public List<GameObject> Prefabs = new List<GameObject>();
    public int StartCount;
    public float NextObjectTimer = 3f;
    public float MinCharacterDistance = 0.2f;
    public float MaxCharacterDistance = 0.8f;
}
