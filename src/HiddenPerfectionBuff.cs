/*
 * Intercepts the start of other buffs through an EventController hook. Passive buffs pass through.
 * Any other buff is blocked and, if the profile lists a power for it, turned into a score
 * multiplier increase with an effect. This buff then reports ready for two frames and resets
 * IsExecuted.
 */
using System.Collections;
using JetBrains.Annotations;

public class HiddenPerfectionBuff : BuffBase<HiddenPerfectionBuffProfile>
{
	public override bool IsReadyToExecute
	{
		get { return _isReadyToExecute; }
	}

	private bool _isReadyToExecute;

	protected override void Start()
	{
		base.Start();
		EventController.AllowStartBuffProcessors.Add(AllowStartBuffProcessor);
	}

	private bool AllowStartBuffProcessor([NotNull] AbstractBuff abstractBuff)
	{
		if (abstractBuff.BaseProfile.IsPassive)
			return true;

		StartCoroutine(ProcessBuffCoroutine(abstractBuff.BaseProfile));
		// The buff is blocked even when no power matches it.
		return false;
	}

	private IEnumerator ProcessBuffCoroutine(BuffProfile buffProfile)
	{
		HiddenPerfectionBuffProfile.BuffPower buffPower = Profile.BuffPowers.Find(b => b.Buff == buffProfile);
		if (buffPower == null)
			yield break;

		Scoring.Instance.AddScoreMultiplier(buffPower.MultiplierIncrease, true);

		Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.HiddenPerfection);
		_isReadyToExecute = true;

		// Two frame waits keep IsReadyToExecute true long enough to be seen.
		yield return null;
		yield return null;

		IsExecuted = false;

		_isReadyToExecute = false;
	}

	public override void Stop()
	{
		base.Stop();
		EventController.AllowStartBuffProcessors.Remove(AllowStartBuffProcessor);
	}
}
