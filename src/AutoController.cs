using System.Linq;
using UnityEngine;

/// <summary>
/// Autoplay for test and benchmark builds. While enabled it taps toward the nearest object the
/// hero can hit (enemy, projectile or weapon), once that object has been within reach for
/// HitDelay seconds, and again every HitDelay seconds while it stays there.
/// </summary>
public class AutoController : InputcontrollerBase
{
	public static bool IsEnabled { get; set; }

	/// <summary>
	/// The bot's reaction time in seconds of game time; the pause screen cycles it from 0.01 to
	/// 0.9.
	/// </summary>
	public static float HitDelay { get; set; } = 0.1f;

	private IInteractiveObject _target;
	private float _timeInReach;

	protected override void OnUpdate()
	{
		MainCharacter character = Global.Instance.Character;
		if (!IsEnabled || character == null || character.IsDead)
		{
			_target = null;
			return;
		}

		// A new nearest target starts the delay again.
		IInteractiveObject target = character.AllInteractiveObjectsInHitFullRange
			.Where(x => !x.IsDead)
			.MinBy(x => Mathf.Abs(x.Pos.x - character.Pos.x));
		if (target != _target)
		{
			_target = target;
			_timeInReach = 0f;
		}

		if (_target == null)
		{
			return;
		}

		_timeInReach += Time.deltaTime;
		if (_timeInReach < HitDelay)
		{
			return;
		}

		_timeInReach = 0f;
		OnTouch(character.GetOrientationTo(_target));
	}
}
