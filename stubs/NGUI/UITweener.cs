// Stand-in for NGUI's UITweener: the base of the tweens. Each Update moves the tween factor by the
// frame's time (unscaled when ignoreTimeScale) over 'duration' seconds after 'delay', forward or in
// reverse, once, looping or ping-ponging, and samples the subclass at that factor (linear). A tween
// played once disables itself at its end and runs its onFinished list.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private bool mStarted;
	private int mLastFrame = -1;
	private float mStartTime;
	private float mFactor;
	// The sign says the way the tween runs: positive forward, negative in reverse.
	private float mAmountPerDelta = 1000f;

	private float amountPerDelta
	{
		get
		{
			float amount = duration > 0f ? 1f / duration : 1000f;
			return mAmountPerDelta < 0f ? -amount : amount;
		}
	}

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	private void Start()
	{
		Update();
	}

	private void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
		if (!mStarted)
		{
			delta = 0f;
			mStarted = true;
			mStartTime = time + delay;
		}
		else if (mLastFrame == Time.frameCount)
		{
			// Moves once a frame, though Start, Play and Update may each ask in the same frame.
			return;
		}
		else
		{
			mLastFrame = Time.frameCount;
		}
		if (time < mStartTime)
		{
			return;
		}

		float step = amountPerDelta;
		mFactor += duration == 0f ? (step > 0f ? 1f : -1f) : step * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f)
			{
				mFactor -= Mathf.Floor(mFactor);
			}
			else if (mFactor < 0f)
			{
				mFactor -= Mathf.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		// The end counts as reached within a rounding error of it, so that a tween of n frames'
		// length ends on its n-th frame.
		const float epsilon = 1e-5f;
		if (style == Style.Once && (duration == 0f || mFactor >= 1f - epsilon && step > 0f || mFactor <= epsilon && step < 0f))
		{
			mFactor = step > 0f ? 1f : 0f;
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	private void OnDisable()
	{
		mStarted = false;
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward)
		{
			mAmountPerDelta = -mAmountPerDelta;
		}
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
		}
		Update();
	}

	// Puts the tween back at its start (the end, when it runs in reverse) and samples it there.
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public virtual void SetStartToCurrentValue()
	{
	}

	public virtual void SetEndToCurrentValue()
	{
	}

	// Adds (or reuses the ungrouped) tween of type T on the object and starts it from its beginning.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = null;
		foreach (var tween in go.GetComponents<T>())
		{
			if (tween.tweenGroup == 0)
			{
				comp = tween;
				break;
			}
		}
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
}
