/*
 * A component whose Awake does nothing, so adding it has no effect.
 */
using UnityEngine;

class HideOnGSGameKit : MonoBehaviour
{
    void Awake()
    {
    }
}
