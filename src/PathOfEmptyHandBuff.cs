/*
 * Once the battle starts, hooks weapon grabs so that each weapon the main character picks up is
 * made throwable a frame later, unless the mode is WeaponMode or the weapon lacks
 * CanThrowOnNewWeapon. The weapon already held at that moment gets the same treatment. Each time,
 * the buff reports ready for two frames and then resets IsExecuted.
 */
using System.Collections;
using JetBrains.Annotations;

public class PathOfEmptyHandBuff : BuffBase<PathOfEmptyHandBuffProfile>
{
	public override bool IsReadyToExecute
	{
		get { return _isReadyToExecute; }
	}

	private bool _isReadyToExecute;

	protected override void Start()
	{
		base.Start();
		StartCoroutine(StartCo());
	}

	private IEnumerator StartCo()
	{
		while (!Global.IsBattleStarted)
			yield return null;
		EventController.WeaponGrabbedProcessors.Add(WeaponGrabbedProcessor);
		if (Character.CurrentWeapon != null)
			WeaponGrabbedProcessor(Character.CurrentWeapon, Character);
	}

	private void WeaponGrabbedProcessor([NotNull] Weapon weapon, Unit unit)
	{
		if (GameModeController.Instance.CurrentGameMode is WeaponMode
			|| !(unit is MainCharacter)
			|| !weapon.CanThrowOnNewWeapon)
			return;

		StartCoroutine(MakeThrowableDelayed(weapon));
	}

	private IEnumerator MakeThrowableDelayed(Weapon weapon)
	{
		// Waits a frame after the grab before acting.
		yield return null;

		while (!Global.IsBattleStarted)
			yield return null;

		// The weapon may be gone by the time the battle starts.
		if (weapon == null || weapon.IsDead)
			yield break;

		_isReadyToExecute = true;
		weapon.MakeThrowable();
		yield return null;
		yield return null;
		_isReadyToExecute = false;
		IsExecuted = false;
	}

	protected override void OnDestroy()
	{
		EventController.WeaponGrabbedProcessors.Remove(WeaponGrabbedProcessor);
		base.OnDestroy();
	}
}
