// Stand-in for NGUI's UIButton: on the OnClick message, when enabled, it runs its onClick list with
// UIButton.current set to itself. It shows its normal sprite on the target sprite.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField]
	private string mNormalSprite;
	[SerializeField]
	private bool mIsEnabled = true;

	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			if (isEnabled == value)
			{
				return;
			}
			mIsEnabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	// The sprite shown in the normal state; until it is set, the target sprite's own.
	public string normalSprite
	{
		get
		{
			if (mNormalSprite == null)
			{
				var sprite = TargetWidget() as UISprite;
				if (sprite != null)
				{
					mNormalSprite = sprite.spriteName;
				}
			}
			return mNormalSprite;
		}
		set
		{
			mNormalSprite = value;
			if (mState == State.Normal)
			{
				SetSprite(value);
			}
		}
	}

	private void SetSprite(string spriteName)
	{
		var sprite = TargetWidget() as UISprite;
		if (sprite != null && !string.IsNullOrEmpty(spriteName))
		{
			sprite.spriteName = spriteName;
		}
	}

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		if (state == State.Normal)
		{
			SetSprite(normalSprite);
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled)
		{
			return;
		}
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}
