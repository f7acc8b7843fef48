// Stand-in for NGUI's UIPanel: the rectangle that would draw the widgets below it, keeping its
// alpha, render queue and clip region. Nothing is drawn, so the rebuild calls have nothing to do.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField]
	private float mAlpha = 1f;
	[SerializeField]
	private Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField]
	private Vector2 mClipOffset = Vector2.zero;

	public int startingRenderQueue = 3000;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	// The clip region's centre and size, moved by the clip offset.
	public Vector4 finalClipRegion
	{
		get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
	}

	internal Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public void Refresh()
	{
	}

	public void RebuildAllDrawCalls()
	{
	}

	public void SetDirty()
	{
	}
}
