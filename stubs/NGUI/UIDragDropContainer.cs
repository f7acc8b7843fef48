// Stand-in for NGUI's UIDragDropContainer: marks where a dragged UIDragDropItem may be dropped; the item
// goes under reparentTarget, or under the container itself.
using UnityEngine;

public class UIDragDropContainer : MonoBehaviour
{
	public Transform reparentTarget;
}
