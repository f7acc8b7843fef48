using UnityEngine;

/// <summary>
/// Marks the plane of screen effects of the combat scene; the main character takes it along as a
/// child.
/// </summary>
public class FxPlane : MonoBehaviour
{
}
