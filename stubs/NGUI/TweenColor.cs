// Stand-in for NGUI's TweenColor: blends the colour of the object's widget from 'from' to 'to'.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	private UIWidget mWidget;

	private UIWidget Widget()
	{
		if (mWidget == null)
		{
			mWidget = GetComponent<UIWidget>();
		}
		return mWidget;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		var widget = Widget();
		if (widget != null)
		{
			widget.color = Color.Lerp(from, to, factor);
		}
	}
}
