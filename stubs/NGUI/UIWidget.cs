// Stand-in for NGUI's UIWidget: a rectangle that would be drawn, keeping its colour, alpha, size,
// depth, material and texture. Nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField]
	private Color mColor = Color.white;
	[SerializeField]
	private int mWidth = 100;
	[SerializeField]
	private int mHeight = 100;
	[SerializeField]
	private int mDepth;
	[SerializeField]
	private Material mMat;
	[SerializeField]
	private Texture mTexture;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	// The smallest size the widget can take.
	public virtual int minWidth
	{
		get { return 2; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, minWidth); }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(value, 2); }
	}

	public virtual Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	public virtual Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}
