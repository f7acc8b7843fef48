// Stand-in for NGUI's UIToggle: a check box or, with a group number, one of a set of radio buttons.
// The OnClick message flips its value; each change runs its onChange list with UIToggle.current set
// to it.
using System.Collections.Generic;

public class UIToggle : UIWidgetContainer
{
	public static UIToggle current;

	// The enabled toggles, searched for the others of a group.
	private static readonly List<UIToggle> list = new List<UIToggle>();

	public int group;
	public bool startsActive;
	public bool optionCanBeNone;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	private bool mIsActive = true;
	private bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted)
			{
				startsActive = value;
			}
			else if (group == 0 || value || optionCanBeNone)
			{
				Set(value);
			}
		}
	}

	private void Set(bool state)
	{
		if (mIsActive == state)
		{
			return;
		}
		// Turning one toggle of a group on turns the others off first.
		if (state && group != 0)
		{
			foreach (var other in list.ToArray())
			{
				if (other != this && other.group == group && other.mStarted)
				{
					other.Set(false);
				}
			}
		}
		mIsActive = state;
		var before = current;
		current = this;
		try
		{
			EventDelegate.Execute(onChange);
		}
		finally
		{
			current = before;
		}
	}

	private void OnEnable()
	{
		list.Add(this);
	}

	private void OnDisable()
	{
		list.Remove(this);
	}

	// Takes its starting value, telling the onChange list.
	private void Start()
	{
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	private void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}
}
