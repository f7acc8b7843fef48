/*
 * Counts a label up from 0 to the global current score on the level result screen. Along the way
 * it drives the stars animator, star sounds, a last-star particle burst and a counter sound. Reset
 * runs on every enable and schedules counting to begin after CountingDelay, with a duration sized
 * by the score's order of magnitude. Update maps elapsed time through ScoreCurve, then hands the
 * last SlowNumbersCount points to a separate slow phase. When the label reaches the score, Update
 * stops the sound and marks EndLevelDialogController's score as complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

public class UIIncreasingNumber : MonoBehaviour
{

	public Animator StarsAnimator;

	public float AnimationTimeMultiplier = 1f;

	public AnimationCurve ScoreCurve;

	public int SlowNumbersCount;

	public float SlowNumbersTime = 1f;

	public AnimationCurve SlowNumbersCurve;

	public float CountingDelay = 1f;

	public GameObject LastStarEffectPrefab;

	public GameObject LastStarEffectContainer;

	public float LastStarEffectTimer = 10f;

	public int LastStarSpeedAdd = 1;

	public float ParticleRestartInterval = 0.2f;

	/// <summary>
	/// Set to the last enabled instance and cleared on destroy only if it still points at this one.
	/// </summary>
	public static UIIncreasingNumber Instance { get; private set; }

	private float LinearAmount
	{
		get
		{
			// Fraction of the main phase elapsed, clamped to 0..1; during the start delay the
			// elapsed time is negative and gives 0, and 1.5 s into a 3 s run gives 0.5.
			return Mathf.Clamp01((Time.time - this._countingStartTime) / this._totalAnimationTime);
		}
	}

	public bool IsComplete
	{
		get
		{
			return Mathf.Approximately(this.LinearAmount, 1f);
		}
		set
		{
			if (value)
			{
				// Backdates both start times so the next Update sees the main phase and the slow
				// phase as finished and shows the full score.
				this._countingStartTime = Time.time - this._totalAnimationTime;
				this._slowNumbersStarted = true;
				this._slowNumbersStartTime = Time.time - this.SlowNumbersTime;
			}
			else
			{
				Debug.LogError("not supported");
			}
		}
	}

	private void OnEnable()
	{
		UIIncreasingNumber.Instance = this;
		this.Reset();
	}

	public void Reset()
	{
		this._label = base.GetComponent<UILabel>();
		this._label.text = "0";
		this._slowNumbersStarted = false;
		this._soundsPlayed = 0;
		this._particleCoroutineStarted = false;
		if (this._sound != null)
		{
			this._sound.stop(STOP_MODE.ALLOWFADEOUT);
			this._sound = null;
		}
		this._countingStartTime = Time.time + this.CountingDelay;
		// Duration is log10(score) times the multiplier, so a score of 10000 with multiplier 1
		// counts for 4 s; a zero score uses 0.001 s instead of taking the log of zero.
		this._totalAnimationTime = ((Global.Instance.CurrentScore != 0) ? (Mathf.Log10((float)Global.Instance.CurrentScore) * this.AnimationTimeMultiplier) : 0.001f);
	}

	private void Update()
	{
		if (Time.time < this._countingStartTime)
		{
			return;
		}
		int currentScore = Global.Instance.CurrentScore;
		float t = this.LinearAmount;
		float time = this.ScoreCurve.Evaluate(t);
		// The result is capped below because the curve can evaluate above 1.
		int a = Mathf.RoundToInt((float)currentScore * time);
		if (a > currentScore)
		{
			a = currentScore;
		}
		// num drives the star count and can run ahead of the displayed value a.
		int num = a;
		// Once within SlowNumbersCount of the score, the value follows SlowNumbersCurve over
		// SlowNumbersTime; with score 1000 and count 20 the label shows 980 plus 20 times the
		// curve value.
		if (currentScore - a <= this.SlowNumbersCount)
		{
			if (!this._slowNumbersStarted)
			{
				this._slowNumbersStarted = true;
				this._slowNumbersStartTime = Time.time;
			}
			float t2 = Mathf.Clamp01((Time.time - this._slowNumbersStartTime) / this.SlowNumbersTime);
			a = currentScore - this.SlowNumbersCount + Mathf.RoundToInt((float)this.SlowNumbersCount * this.SlowNumbersCurve.Evaluate(t2));
			// Stars are judged LastStarSpeedAdd points ahead of the label, capped at the score.
			num = Mathf.Min(currentScore, a + this.LastStarSpeedAdd);
			time = (t = (float)a / (float)currentScore);
		}
		global::LevelScenario currentLevel = Global.Instance.CurrentLevel;
		this.StarsAnimator.SetInteger("Stars", currentLevel.GetStarsCount(num));
		// Plays at most one sound per star actually earned, each time CurrentStarFloat crosses
		// 0.8, 1.8 or 2.8 since the previous frame.
		if (this._soundsPlayed < Global.Instance.CurrentStarsCount)
		{
			if ((this._oldStarFloat <= 0.8f && this.CurrentStarFloat > 0.8f) || (this._oldStarFloat <= 1.8f && this.CurrentStarFloat > 1.8f) || (this._oldStarFloat <= 2.8f && this.CurrentStarFloat > 2.8f))
			{
				this._soundsPlayed++;
				SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, (int)SoundControllerProfile.GuiSounds.WinStarAppear, new SoundControllerProfile.SoundParam[0]);
			}
		}
		if (Mathf.Approximately(this.CurrentStarFloat, 3f) && this._lastStarEffect == null)
		{
			// Can be requested on many frames; _particleCoroutineStarted lets only the first run
			// spawn effects.
			base.StartCoroutine(this.ParticleCoroutine());
		}
		if (this._sound == null)
		{
			// The counter sound starts once, on the first counting frame after Reset.
			this._sound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, (int)SoundControllerProfile.GuiSounds.WinScoreCounter, new SoundControllerProfile.SoundParam[0]);
		}
		this._label.text = a.ToString();
		// Keeps matching on every later frame, so completion is reported again each Update.
		if (a == currentScore)
		{
			if (this._sound != null)
			{
				this._sound.stop(STOP_MODE.ALLOWFADEOUT);
			}
			EndLevelDialogController.Instance.IsScoreComplete = true;
		}
		this._oldStarFloat = this.CurrentStarFloat;
	}

	/// <summary>
	/// Spawns the effect every ParticleRestartInterval of scaled time until LastStarEffectTimer
	/// seconds of real time pass, and each copy destroys itself after 5 s.
	/// </summary>
	private IEnumerator ParticleCoroutine()
	{
		if (!this._particleCoroutineStarted)
		{
			this._particleCoroutineStarted = true;
			float startTime = Time.realtimeSinceStartup;
			for (;;)
			{
				this._lastStarEffect = NGUITools.AddChild(this.LastStarEffectContainer, this.LastStarEffectPrefab);
				UnityEngine.Object.Destroy(this._lastStarEffect, 5f);
				if (Time.realtimeSinceStartup > startTime + this.LastStarEffectTimer)
				{
					break;
				}
				yield return new WaitForSeconds(this.ParticleRestartInterval);
			}
		}
		yield break;
	}

	private void OnDestroy()
	{
		if (this._sound != null)
		{
			this._sound.stop(STOP_MODE.ALLOWFADEOUT);
		}
		if (UIIncreasingNumber.Instance == this)
		{
			UIIncreasingNumber.Instance = null;
		}
	}

	private UILabel _label;

	/// <summary>
	/// Read each frame for the star thresholds; this class does not write it.
	/// </summary>
	public float CurrentStarFloat;

	/// <summary>
	/// Value from the previous frame, used to detect threshold crossings.
	/// </summary>
	private float _oldStarFloat;

	private EventInstance _sound;

	private int _soundsPlayed;

	private float _countingStartTime;

	private float _totalAnimationTime;

	private bool _slowNumbersStarted;

	private float _slowNumbersStartTime;

	private GameObject _lastStarEffect;

	private bool _particleCoroutineStarted;
}
