// Stand-in for NGUI's UITable: lays its children out in rows of 'columns' cells (0: one row), each
// column as wide and each row as tall as its largest widget, with padding around every cell, on
// Start and when asked (Reposition, or repositionNow for the next Update).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITable : UIWidgetContainer
{
	// The numbers are UIGrid.Sorting's, which the layout casts to.
	public enum Sorting
	{
		None = 0,
		Custom = 4,
	}

	public int columns;
	public Sorting sorting = Sorting.None;
	public Vector2 padding = Vector2.zero;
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

	private List<Transform> GetChildList()
	{
		return UIGrid.ChildList(transform, hideInactive, (UIGrid.Sorting)sorting, onCustomSort);
	}

	// A child's size: that of its widget, if it has one.
	private static Vector2 SizeOf(Transform child)
	{
		var widget = child.GetComponent<UIWidget>();
		return widget == null ? Vector2.zero : new Vector2(widget.width, widget.height);
	}

	public void Reposition()
	{
		mReposition = false;
		var list = GetChildList();
		int perRow = columns > 0 ? columns : Mathf.Max(1, list.Count);
		int rowCount = (list.Count + perRow - 1) / perRow;
		var widths = new float[perRow];
		var heights = new float[rowCount];
		for (int i = 0; i < list.Count; i++)
		{
			var size = SizeOf(list[i]);
			widths[i % perRow] = Mathf.Max(widths[i % perRow], size.x);
			heights[i / perRow] = Mathf.Max(heights[i / perRow], size.y);
		}
		for (int i = 0; i < list.Count; i++)
		{
			int column = i % perRow, row = i / perRow;
			float x = padding.x, y = padding.y;
			for (int c = 0; c < column; c++)
			{
				x += widths[c] + padding.x * 2f;
			}
			for (int r = 0; r < row; r++)
			{
				y += heights[r] + padding.y * 2f;
			}
			list[i].localPosition = new Vector3(x, -y, list[i].localPosition.z);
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
