// Stand-in for NGUI's UITexture: a widget that shows a texture (UIWidget.mainTexture), with the part
// of it shown (uvRect).
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField]
	private Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; }
	}
}
