// Stand-in for NGUI's UIBasicSprite: the base of the sprite widgets, with its fill amount.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	[SerializeField]
	private float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
