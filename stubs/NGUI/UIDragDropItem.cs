// Stand-in for NGUI's UIDragDropItem: marks an object that can be dragged; the game only turns it
// on and off.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
}
