using UnityEngine;

/// <summary>
/// Marks an effect that shows where a unit was hit; the unit keeps the ones it was given.
/// </summary>
public class HitPointFx : MonoBehaviour
{
}
