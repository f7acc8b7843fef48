// Stand-in for NGUI's UIProgressBar: a value from 0 to 1; each change runs its onChange list (not
// again from inside it).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField]
	private float mValue = 1f;

	private bool mNotifying;

	public float value
	{
		get { return mValue; }
		set
		{
			float clamped = Mathf.Clamp01(value);
			if (mValue == clamped)
			{
				return;
			}
			mValue = clamped;
			if (mNotifying)
			{
				return;
			}
			mNotifying = true;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				mNotifying = false;
			}
		}
	}
}
