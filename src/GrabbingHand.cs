/*
 * Shows a hand icon over a weapon while the character could interact with it outside a boss fight,
 * switching between open and closed every ChangeInterval seconds of particle time. Init binds the
 * weapon. Once the weapon is gone or destroyed, or either hand object is missing, the object
 * returns itself to the pool.
 */
using JetBrains.Annotations;
using UnityEngine;

public class GrabbingHand : MonoBehaviour
{
	private float _timer;
	public float ChangeInterval = .5f;
	private bool _isOpen;

	private Weapon _weapon;

	public GameObject OpenHand;
	public GameObject ClosedHand;

	private bool IsInRange
	{
		get
		{
			var character = Global.Instance.Character;

			return Global.Instance.Character != null && !Global.Instance.IsBossFight && character.GetInteractionObject(character.GetOrientationTo(_weapon), false) == _weapon;
		}
	}

	private void Update()
	{
		if (OpenHand == null || ClosedHand == null || _weapon == null || _weapon.IsDestroyed)
		{
			ObjectPool.FreeObject(gameObject);
			return;
		}

		if (!IsInRange)
		{
			OpenHand.SetActive(false);
			ClosedHand.SetActive(false);
			return;
		}

		// Particle time is used, so the blinking follows the game's time warp.
		_timer -= TimeWarpContoller.Instance.ParticleDeltaTime;

		if (_timer <= 0)
		{
			_isOpen = !_isOpen;
			_timer = ChangeInterval;

			OpenHand.SetActive(_isOpen);
			ClosedHand.SetActive(!_isOpen);
		}
	}

	public void Init([NotNull] Weapon weapon)
	{
		_weapon = weapon;
	}
}
