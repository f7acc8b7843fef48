// Stand-in for NGUI's UIDragDropItem: an object that can be dragged while enabled. When the drag ends,
// the object moves under the drop container below the pointer (UIDragDropContainer), or back under its
// parent of before the drag.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	private Transform mParent;

	private void OnDragStart()
	{
		mParent = enabled ? transform.parent : null;
	}

	private void OnDragEnd()
	{
		if (mParent == null)
		{
			return;
		}
		var container = NGUITools.FindInParents<UIDragDropContainer>(UICamera.hoveredObject);
		transform.parent = container == null ? mParent : container.reparentTarget != null ? container.reparentTarget : container.transform;
		mParent = null;
	}
}
