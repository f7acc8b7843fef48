// Stand-in for NGUI's UIButtonColor: a button state (normal, hover, pressed, disabled) shown by the
// colour of the target widget: its default colour, or the disabled colour.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Disabled,
	}

	public GameObject tweenTarget;
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	[SerializeField]
	private Color mDefaultColor = Color.white;
	[SerializeField]
	private bool mDefaultColorSet;

	protected State mState = State.Normal;

	// The target's colour in the normal state; read from the target widget until it is set.
	public Color defaultColor
	{
		get
		{
			if (!mDefaultColorSet)
			{
				var widget = TargetWidget();
				if (widget != null)
				{
					mDefaultColor = widget.color;
				}
				mDefaultColorSet = true;
			}
			return mDefaultColor;
		}
		set
		{
			mDefaultColor = value;
			mDefaultColorSet = true;
			if (mState == State.Normal)
			{
				ApplyColor(value);
			}
		}
	}

	protected UIWidget TargetWidget()
	{
		var target = tweenTarget != null ? tweenTarget : gameObject;
		return target.GetComponent<UIWidget>();
	}

	private void ApplyColor(Color color)
	{
		var widget = TargetWidget();
		if (widget != null)
		{
			widget.color = color;
		}
	}

	// Shows the state at once (instant) or, in NGUI, with a short fade; headless it is always at once.
	public virtual void SetState(State state, bool instant)
	{
		var normal = defaultColor;
		mState = state;
		ApplyColor(state == State.Disabled ? disabledColor : normal);
	}
}
