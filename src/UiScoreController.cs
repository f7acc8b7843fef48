/*
 * Shows one score value on several uGUI Text labels and plays the animator's "inc" trigger on
 * request. The Score setter rewrites every label only when the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScoreController : MonoBehaviour
{

	public int Score
	{
		get
		{
			return this._score;
		}
		set
		{
			if (this._score == value)
			{
				return;
			}
			string text = value.ToString();
			foreach (Text text2 in this.ScoreLabels)
			{
				text2.text = text;
			}
			this._score = value;
		}
	}

	private void Awake()
	{
		this._animator = base.GetComponent<Animator>();
		this._animator.logWarnings = false;
		// The trigger hash is computed once here and reused for every increase animation.
		this._scoreIncHash = Animator.StringToHash("inc");
	}

	public void PlayIncreaseAnimation()
	{
		this._animator.SetTrigger(this._scoreIncHash);
	}

	public Text[] ScoreLabels = new Text[0];

	private Animator _animator;

	private int _scoreIncHash;

	/// <summary>
	/// Starts at -1, so setting 0 the first time still writes the labels.
	/// </summary>
	private int _score = -1;
}
