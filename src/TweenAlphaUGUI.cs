/*
 * NGUI tweener that fades alpha on whichever target it finds on its object: a CanvasGroup, a
 * CanvasRenderer, a SpriteRenderer, a renderer's material, or failing all those a CanvasRenderer
 * in its children. The target is looked up once on first access of value, OnUpdate writes the lerp
 * between from and to, and Begin starts a fade from the current alpha.
 */
using System;
using UnityEngine;

/// <summary>
///   Прозрачность в 3D.
/// </summary>
[AddComponentMenu("NGUI/Tween/Tween Alpha Unity Gui")]
public class TweenAlphaUGUI : UITweener
{
	/// <summary>
	///   Прозрачность, с которой начинать.
	/// </summary>
	[Range(0, 1)]
	public float from = 1f;
	
	/// <summary>
	///   Прозрачность, к которой придти в конце.
	/// </summary>
	[Range(0, 1)]
	public float to = 1f;

	private bool mCached;
	private CanvasRenderer mCanvasRenderer;
	private CanvasGroup mCanvasGroup;
	private Material mMat;
	private SpriteRenderer mSr;

	/// <summary>
	///   Current alpha value.
	/// </summary>
	[Obsolete("Use 'value' instead")]
	public float alpha
	{
		get
		{
			return value;
		}
		set
		{
			this.value = value;
		}
	}

	private void Cache()
	{
		mCached = true;
		mCanvasRenderer = GetComponent<CanvasRenderer>();
		mCanvasGroup = GetComponent<CanvasGroup>();
		mSr = GetComponent<SpriteRenderer>();

		// The material and child lookups run only when none of the three direct components exists;
		// components added after this first lookup are not seen.
		if (mCanvasRenderer == null && mCanvasGroup == null && mSr == null)
		{
			Renderer ren = GetComponent<Renderer>();
			if (ren != null)
			{
				mMat = ren.material;
			}

			if (mMat == null)
			{
				mCanvasRenderer = GetComponentInChildren<CanvasRenderer>();
			}
		}
	}

	/// <summary>
	///   Gets or sets the alpha component of the widget's color.
	/// </summary>
	public float value
	{
		get
		{
			if (!mCached)
			{
				Cache();
			}
			
			// A CanvasGroup takes priority over a CanvasRenderer on the same object; with no
			// target the alpha reads as 1 and writes are dropped.
			if (mCanvasGroup != null)
			{
				return mCanvasGroup.alpha;
			}

			if (mCanvasRenderer != null)
			{
				return mCanvasRenderer.GetAlpha();
			}

			if (mSr != null)
			{
				return mSr.color.a;
			}
			if (mMat != null)
			{
				return mMat.color.a;
			}
			return 1f;
		}
		set
		{
			if (!mCached)
			{
				Cache();
			}
			if (mCanvasGroup != null)
			{
				mCanvasGroup.alpha = value;
			}
			else if (mCanvasRenderer != null)
			{
				mCanvasRenderer.SetAlpha(value);
			}
			else if (mSr != null)
			{
				Color c = mSr.color;
				c.a = value;
				mSr.color = c;
			}
			else if (mMat != null)
			{
				Color c = mMat.color;
				c.a = value;
				mMat.color = c;
			}
		}
	}

	/// <summary>
	///   Tween the value.
	/// </summary>
	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	/// <summary>
	///   Start the tweening operation.
	/// </summary>
	public static TweenAlphaUGUI Begin(GameObject go, float duration, float alpha)
	{
		TweenAlphaUGUI comp = Begin<TweenAlphaUGUI>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;

		// A zero or negative duration applies the target alpha at once and disables the tweener.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	public override void SetStartToCurrentValue()
	{
		from = value;
	}

	public override void SetEndToCurrentValue()
	{
		to = value;
	}
}
