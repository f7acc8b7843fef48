/*
 * Declares an empty MonoBehaviour component that holds no state and defines no behaviour.
 */
using ZentaRia.Utility;
using UniversalLib;
using UniversalLib.Messages;
using UnityEngine;

public class DebugControls : MonoBehaviour
{
}
