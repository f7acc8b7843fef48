using System;
using UnityEngine;

/// <summary>
/// Marks a serialized field whose value differs between store builds (rewards, prices, shop
/// items), so the editor keeps one value for each platform.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class PlatformSpecificAttribute : PropertyAttribute
{
}
