using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Добавлять на GameObject, чтобы TweenColor работал с ugui Image
/// </summary>
[AddComponentMenu("NGUI/Tween/Tween Color UGUI")]
public class TweenColorUGUI : UITweener
{
	private bool mCached;
	private Image mImage;
	private Material mMat;
	private Light mLight;
	private SpriteRenderer mSr;

	/// <summary>
	/// Начальный цвет.
	/// </summary>
	public Color from = Color.white;

	/// <summary>
	/// Целевой цвет.
	/// </summary>
	public Color to = Color.white;

	/// <summary>
	/// The first component found wins, in the order Image, SpriteRenderer, Renderer material,
	/// Light, then a child Image; the result is cached once.
	/// </summary>
	private void Cache()
	{
		mCached = true;
		mImage = GetComponent<Image>();
		if (mImage != null)
		{
			return;
		}

		mSr = GetComponent<SpriteRenderer>();
		if (mSr != null)
		{
			return;
		}

		Renderer ren = GetComponent<Renderer>();
		if (ren != null)
		{
			// Reading Renderer.material creates a per-object instance, so the colour change
			// affects this object only.
			mMat = ren.material;
			return;
		}

		mLight = GetComponent<Light>();
		if (mLight == null)
		{
			// The child Image is searched only when no Light is present.
			mImage = GetComponentInChildren<Image>();
		}
	}

	/// <summary>
	/// Tween's current value.
	/// </summary>
	[Obsolete("Use 'value' instead")]
	public Color color { get { return value; } set { this.value = value; } }

	/// <summary>
	/// Tween the value.
	/// </summary>
	public Color value
	{
		get
		{
			if (!mCached)
			{
				Cache();
			}

			// Read order (Image, material, sprite, light) matches the write order; with no target,
			// reads return black and writes do nothing.
			if (mImage != null)
			{
				return mImage.color;
			}

			if (mMat != null)
			{
				return mMat.color;
			}

			if (mSr != null)
			{
				return mSr.color;
			}

			if (mLight != null)
			{
				return mLight.color;
			}
			return Color.black;
		}
		set
		{
			if (!mCached)
			{
				Cache();
			}

			if (mImage != null)
			{
				mImage.color = value;
			}
			else if (mMat != null)
			{
				mMat.color = value;
			}
			else if (mSr != null)
			{
				mSr.color = value;
			}
			else if (mLight != null)
			{
				mLight.color = value;
				// The light turns off when its colour is almost black (r+g+b at most 0.01), so
				// tweening to black disables it.
				mLight.enabled = (value.r + value.g + value.b) > 0.01f;
			}
		}
	}

	/// <summary>
	/// Tween the value.
	/// </summary>
	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}

	/// <summary>
	/// Tween the value.
	/// </summary>
	public static TweenColorUGUI Begin(GameObject go, float duration, Color color)
	{
		TweenColorUGUI comp = Begin<TweenColorUGUI>(go, duration);
		comp.from = comp.value;
		comp.to = color;

		// A zero or negative duration jumps straight to the target colour and leaves the tween
		// disabled.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	/// <summary>
	/// Set the 'from' value to the current one.
	/// </summary>
	[ContextMenu("Set 'From' to current value")]
	public override void SetStartToCurrentValue()
	{
		from = value;
	}

	/// <summary>
	/// Set the 'to' value to the current one.
	/// </summary>
	[ContextMenu("Set 'To' to current value")]
	public override void SetEndToCurrentValue()
	{
		to = value;
	}

	/// <summary>
	/// Assume the value of 'from'. When used with buttons, disables the button.
	/// </summary>
	[ContextMenu("Assume value of 'From'")]
	private void SetCurrentValueToStart()
	{
		value = from;
	}

	/// <summary>
	/// Assume the value of 'to'. When used with buttons, enables the button.
	/// </summary>
	[ContextMenu("Assume value of 'To'")]
	private void SetCurrentValueToEnd()
	{
		value = to;
	}
}
