/*
 * Shows remaining survival time as a whole-second label and a shrinking bar, plus a short color
 * pulse on Hurt. The one live instance registers itself in Awake; static FullTime and TimeLeft
 * forward to it and refresh the display, and are ignored (reading 0) when no instance exists.
 * Negative times are clamped to 0.
 */
using System;
using UnityEngine;

/// <summary>
///   Виджет для показа оставшегося времени в режиме выжившего.
/// </summary>
public class TimeModeWidget : MonoBehaviour
{
	public UILabel TimeLeftLabel;
	public Color HurtColor = Color.red;
	public UISprite TimeBar;
	public float HurtDuration = 0.3f;

	private int _barStartSize;
	private int _barStartMinSize;
	private float _fullTime;
	private Color _startColor;
	private float _hurtTimer;
	private int _labelValue = -1;
	private float _timeLeft;

	public static TimeModeWidget Instance { get; private set; }

	public static float FullTime
	{
		get
		{
			return Instance == null ? 0 : Instance._fullTime;
		}

		set
		{
			if (Instance == null)
			{
				return;
			}

			Instance._fullTime = value;
			Instance.UpdateBar();
		}
	}

	public static float TimeLeft
	{
		get
		{
			return Instance == null ? 0 : Instance._timeLeft;
		}

		set
		{
			float newValue = Mathf.Max(0, value);

			if (Instance == null)
			{
				return;
			}

			Instance._timeLeft = newValue;
			Instance.UpdateBar();
		}
	}

	private void UpdateBar()
	{
		if (TimeLeftLabel != null)
		{
			// The label text is rebuilt only when the truncated second changes, e.g. 4.9 and 4.1
			// both show 4.
			if (_labelValue != (int)_timeLeft)
			{
				_labelValue = (int)_timeLeft;
				TimeLeftLabel.text = _labelValue.ToString();
			}
		}
		if (FullTime <= 0 || TimeBar == null)
		{
			return;
		}

		float percentage = TimeLeft / FullTime;

		// Width scales between minWidth and the start width: start 300, min 20, half the time left
		// gives 140 + 20 = 160.
		float width = _barStartSize - _barStartMinSize;
		int newBarSize = (int)(width * percentage) + _barStartMinSize;
		TimeBar.width = newBarSize;
	}

	private void Awake()
	{
		Instance = this;
		// Start, which captures the bar's size and color, runs only once the object is first
		// activated.
		gameObject.SetActive(false);
	}

	private void Start()
	{
		if (TimeBar != null)
		{
			_barStartSize = TimeBar.width;
			_barStartMinSize = TimeBar.minWidth;
			_startColor = TimeBar.color;
		}
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void Update()
	{
		UpdateHurtTimer();
	}

	public void Hurt()
	{
		if (HurtDuration <= 0 || TimeBar == null)
		{
			return;
		}

		_hurtTimer = HurtDuration;
	}

	private void UpdateHurtTimer()
	{
		if (_hurtTimer <= 0)
		{
			return;
		}

		_hurtTimer -= Time.deltaTime;
		if (_hurtTimer <= 0)
		{
			TimeBar.color = _startColor;
			_hurtTimer = 0;
			return;
		}

		float halfTime = HurtDuration / 2;
		// Factor runs 1 → 0 → 1 over the pulse, so with 0.3 s the bar is fully HurtColor at 0.15 s
		// left and back to its start color at the end.
		float factor = Math.Abs(_hurtTimer - halfTime);
		factor /= halfTime;

		float alpha = Mathf.Lerp(HurtColor.a, _startColor.a, factor);
		float r = Mathf.Lerp(HurtColor.r, _startColor.r, factor);
		float g = Mathf.Lerp(HurtColor.g, _startColor.g, factor);
		float b = Mathf.Lerp(HurtColor.b, _startColor.b, factor);

		TimeBar.color = new Color(r, g, b, alpha);
	}
}
