/*
 * Base component for boosters, exposing each booster's profile without its concrete generic type.
 */
using UnityEngine;

public abstract class AbstractBooster : MonoBehaviour
{
    public abstract AbstractBoosterProfile AbstractProfile { get; }
}
