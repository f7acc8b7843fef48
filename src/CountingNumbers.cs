/*
 * Animates an NGUI label from its shown number to a new target over time, and keeps every
 * registered instance with the same CurrencyType on the same target. Setting Target records the
 * start value and time, picks a duration, optionally clones a colored change popup, and pushes the
 * target to matching instances. Update then interpolates each frame and plays tween groups when
 * counting starts and ends. SetInstant jumps without animation, and AllowCounting can pause both
 * counting and the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniversalLib;

public class CountingNumbers : MonoBehaviour
{
	/// <summary>
	/// Registry filled in Start and emptied in OnDestroy, so an instance only receives propagated
	/// targets after its Start has run.
	/// </summary>
	static List<CountingNumbers> _allCountingNumbers = new List<CountingNumbers>();
	public float ChangeDuration = 2f;
	public int ActivationTweenGroup = 2;
	public int DeactivationTweenGroup = 3;
	public int NoMoneyTweenGroup = 4;
	public int NoMoneyLoopTweenGroup = 5;
	public Color IncreasingColor = new Color32(146, 255, 0, 255);
	public Color DecreasingColor = Color.red;
	public Func<bool> AllowCounting;
	public float MinChangesPerSecond = 10;

	public UILabel ChangePopupLabelPrefab;
	public ConsumableType CurrencyType;

	int _startNumber;
	int _targetNumber;
	int _currentNumber;
	UILabel _label;
	/// <summary>
	/// Far in the past, so Update treats the change as finished and shows the target directly.
	/// </summary>
	float _changeStartTime = -9999;
	bool _activationTweenPlayed;

	float _currentChangeDuration;

	public int Target
	{
		set
		{
			// This return also ends propagation: when another instance sets this one back to the
			// same target, the chain stops here.
			if( value == _targetNumber )
				return;

			_changeStartTime = Time.time;
			_startNumber = _currentNumber;
			var prevTarget = _targetNumber;
			_targetNumber = value;

			// Duration scales with the jump from the previous target. With 10 changes per second
			// over 2 seconds the threshold is 20, so a jump of 5 gives ratio 0.25 and lasts 0.5
			// seconds, while a jump of 40 uses the full 2 seconds.
			var slowdownRatio = Mathf.Abs(_targetNumber - prevTarget) / (MinChangesPerSecond * ChangeDuration);
			_currentChangeDuration = slowdownRatio >= 1 ? ChangeDuration : ChangeDuration * slowdownRatio;
			
			if( ChangePopupLabelPrefab != null )
			{
				var color = _targetNumber > prevTarget ? IncreasingColor : DecreasingColor;
				color.a = ChangePopupLabelPrefab.color.a;
				ChangePopupLabelPrefab.color = color;
				ChangePopupLabelPrefab.text = (_targetNumber > prevTarget ? "+" : string.Empty) + ( _targetNumber - prevTarget );
				StartCoroutine( ShowPopup() );
			}

			foreach( var numbers in _allCountingNumbers )
			{
				if( numbers != this && numbers.CurrencyType == CurrencyType )
					numbers.Target = _targetNumber;
			}
		}
	}

	public void SetInstant(int target)
	{
		_currentNumber = _startNumber = _targetNumber = target;
		_changeStartTime = -9999;
	}

	public void ShowNoMoneyNotification(float duration)
	{
		if( gameObject.activeSelf )
			StartCoroutine( NoMoneyCoroutine( duration ) );
	}

	IEnumerator NoMoneyCoroutine(float duration)
	{
		var tweeners = transform.parent.GetComponentsInChildren<UITweener>( true );

		foreach( var tweener in tweeners )
		{
			if( tweener.tweenGroup == NoMoneyLoopTweenGroup )
			{
				tweener.ResetToBeginning();
				tweener.PlayForward();
				// The loop group repeats until the wait ends and is then switched back to Once.
				tweener.style = UITweener.Style.Loop;
			}

			if( tweener.tweenGroup == NoMoneyTweenGroup )
			{
				tweener.ResetToBeginning();
				tweener.PlayForward();
			}
		}

		yield return new WaitForSeconds( duration );

		foreach( var tweener in tweeners )
		{
			if( tweener.tweenGroup == NoMoneyLoopTweenGroup )
			{
				tweener.style = UITweener.Style.Once;
			}
		}
	}

	void Awake()
	{
		_label = GetComponent<UILabel>();
	}

	void Start()
	{
		_allCountingNumbers.Add( this );
		_label.text = _targetNumber.ToString();
	}

	void OnDestroy()
	{
		_allCountingNumbers.Remove( this );
	}

	void Update()
	{
		if( AllowCounting != null && !AllowCounting() )
		{
			// Moving the start time forward by the frame time freezes the interpolation, so
			// counting resumes where it stopped once AllowCounting returns true.
			_changeStartTime += Time.deltaTime;
			return;
		}

		if( Time.time > _changeStartTime + _currentChangeDuration )
		{
			PlayActivationTweeners( false );
			_currentNumber = _targetNumber;
		}
		else
		{
			PlayActivationTweeners( true );
			// Example: start 100, target 200 and duration 2 seconds; 0.5 seconds in, the ratio is
			// 0.25 and the label shows 125.
			var ratio = (Time.time - _changeStartTime) / _currentChangeDuration;
			_currentNumber = _startNumber + Mathf.RoundToInt( (_targetNumber - _startNumber) * ratio );
		}

		if( _currentNumber == 0 )
			_label.text = "[ff0000]" + _currentNumber + "[-]";
		else
			_label.text = _currentNumber.ToString();
	}

	IEnumerator ShowPopup()
	{
		while( AllowCounting != null && !AllowCounting() )
		{
			yield return null;
		}
		GameObject popup = NGUITools.AddChild(ChangePopupLabelPrefab.transform.parent.gameObject, ChangePopupLabelPrefab.gameObject);
		NGUITools.SetActive( popup, true );
		Destroy(popup, 2);
	}

	void PlayActivationTweeners(bool activate)
	{
		// Tweens play only when the state switches between counting and idle, not on every frame.
		if( activate == _activationTweenPlayed )
			return;

		_activationTweenPlayed = activate;
		var group = activate ? ActivationTweenGroup : DeactivationTweenGroup;
		PlayTweeners( group );
	}

	void PlayTweeners(int group)
	{
		var tweenerList = transform.parent.GetComponentsInChildren<UITweener>( true );

		foreach( var tweener in tweenerList )
		{
			if( tweener.tweenGroup == group )
			{
				tweener.ResetToBeginning();
				tweener.PlayForward();
			}
		}
	}
}
