// Stand-in for NGUI's UIRect: the base of widgets and panels, with its alpha, its four anchors
// (kept as set; nothing is laid out from them) and the nearest rectangle above it.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	// One edge's anchor: the target it follows and a pixel offset.
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public int absolute;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }

	// The nearest UIRect on a parent object.
	public UIRect parent
	{
		get { return transform.parent == null ? null : NGUITools.FindInParents<UIRect>(transform.parent); }
	}

	public virtual void ParentHasChanged()
	{
		Invalidate(true);
	}

	// Asks for the rectangle (and, with includeChildren, the ones below it) to be refreshed; there
	// is no cached drawing state headless.
	public virtual void Invalidate(bool includeChildren)
	{
	}

	// Anchors the four edges to the target's edges, with these pixel offsets.
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		var target = go == null ? null : go.transform;
		SetEdge(leftAnchor, target, left);
		SetEdge(rightAnchor, target, right);
		SetEdge(bottomAnchor, target, bottom);
		SetEdge(topAnchor, target, top);
	}

	private static void SetEdge(AnchorPoint anchor, Transform target, int absolute)
	{
		anchor.target = target;
		anchor.absolute = absolute;
	}
}
