/*
 * Declares CharacterController as a ScriptableObject with no fields or methods.
 */
using UnityEngine;

namespace Assets.Src.Unit
{
    class CharacterController : ScriptableObject
    {
    }
}
