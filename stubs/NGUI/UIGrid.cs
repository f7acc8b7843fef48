// Stand-in for NGUI's UIGrid: lays its children out in cells of cellWidth x cellHeight, maxPerLine to
// a line, in the chosen order, on Start and when asked (Reposition, or repositionNow for the next
// Update).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	public Comparison<Transform> onCustomSort;

	private bool mReposition;

	public bool repositionNow
	{
		set
		{
			if (value)
			{
				mReposition = true;
				enabled = true;
			}
		}
	}

	// The children to lay out (the active ones unless hideInactive is off), in the grid's order.
	public List<Transform> GetChildList()
	{
		return ChildList(transform, hideInactive, sorting, onCustomSort);
	}

	// A layout's children in their order (UITable sorts the same way).
	internal static List<Transform> ChildList(Transform parent, bool hideInactive, Sorting sorting, Comparison<Transform> onCustomSort)
	{
		var list = new List<Transform>();
		foreach (Transform child in parent)
		{
			if (!hideInactive || child.gameObject.activeSelf)
			{
				list.Add(child);
			}
		}
		Comparison<Transform> compare = null;
		switch (sorting)
		{
			case Sorting.Alphabetic:
				compare = (a, b) => string.CompareOrdinal(a.name, b.name);
				break;
			case Sorting.Horizontal:
				compare = (a, b) => a.localPosition.x.CompareTo(b.localPosition.x);
				break;
			case Sorting.Vertical:
				compare = (a, b) => b.localPosition.y.CompareTo(a.localPosition.y);
				break;
			case Sorting.Custom:
				compare = onCustomSort;
				break;
		}
		return compare == null ? list : list.OrderBy(t => t, Comparer<Transform>.Create(compare)).ToList();
	}

	public void Reposition()
	{
		mReposition = false;
		var list = GetChildList();
		int line = 0, inLine = 0, maxLine = 0, maxInLine = 0;
		foreach (var child in list)
		{
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * inLine, -cellHeight * line, z)
				: new Vector3(cellWidth * line, -cellHeight * inLine, z);
			maxLine = Mathf.Max(maxLine, line);
			maxInLine = Mathf.Max(maxInLine, inLine);
			if (++inLine >= maxPerLine && maxPerLine > 0)
			{
				inLine = 0;
				line++;
			}
		}
		if (pivot == UIWidget.Pivot.TopLeft)
		{
			return;
		}
		// Moves the block so that its pivot point, rather than its top left corner, is at the origin.
		int columns = arrangement == Arrangement.Horizontal ? maxInLine : maxLine;
		int rows = arrangement == Arrangement.Horizontal ? maxLine : maxInLine;
		Vector2 p = NGUIMath.GetPivotOffset(pivot);
		float dx = columns * cellWidth * p.x;
		float dy = -rows * cellHeight * (1f - p.y);
		foreach (var child in list)
		{
			var pos = child.localPosition;
			child.localPosition = new Vector3(pos.x - dx, pos.y - dy, pos.z);
		}
	}

	private void Start()
	{
		Reposition();
		enabled = false;
	}

	private void Update()
	{
		if (mReposition)
		{
			Reposition();
		}
		enabled = false;
	}
}
