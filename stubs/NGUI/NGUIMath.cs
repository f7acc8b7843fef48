// Stand-in for NGUI's NGUIMath: the rectangle arithmetic the game and the layout scripts use.
using UnityEngine;

public static class NGUIMath
{
	// Moves a widget or panel by whole pixels, keeping its anchors on the same offsets from it.
	public static void MoveRect(UIRect rect, float x, float y)
	{
		int ix = Mathf.FloorToInt(x + 0.5f);
		int iy = Mathf.FloorToInt(y + 0.5f);
		var t = rect.transform;
		t.localPosition += new Vector3(ix, iy, 0f);
		Shift(rect.leftAnchor, ix);
		Shift(rect.rightAnchor, ix);
		Shift(rect.bottomAnchor, iy);
		Shift(rect.topAnchor, iy);
	}

	private static void Shift(UIRect.AnchorPoint anchor, int offset)
	{
		if (anchor.target != null)
		{
			anchor.absolute += offset;
		}
	}

	// Where the pivot sits in a rectangle, from (0, 0) at the bottom left to (1, 1) at the top right.
	internal static Vector2 GetPivotOffset(UIWidget.Pivot pivot)
	{
		float x = 0.5f, y = 0.5f;
		switch (pivot)
		{
			case UIWidget.Pivot.TopLeft:
			case UIWidget.Pivot.Left:
			case UIWidget.Pivot.BottomLeft:
				x = 0f;
				break;
			case UIWidget.Pivot.TopRight:
			case UIWidget.Pivot.Right:
			case UIWidget.Pivot.BottomRight:
				x = 1f;
				break;
		}
		switch (pivot)
		{
			case UIWidget.Pivot.TopLeft:
			case UIWidget.Pivot.Top:
			case UIWidget.Pivot.TopRight:
				y = 1f;
				break;
			case UIWidget.Pivot.BottomLeft:
			case UIWidget.Pivot.Bottom:
			case UIWidget.Pivot.BottomRight:
				y = 0f;
				break;
		}
		return new Vector2(x, y);
	}
}
