using UnityEngine;

/// <summary>
/// Buff settings whose CreateBuff attaches a WinterChillBuff. It holds skill, animation and stance
/// timers, a time factor and an effect delay.
/// </summary>
public class WinterChillBuffProfile : BuffProfile
{
	public float SkillTimer = 3.0f;
	public float AnimationTimer = 1.0f;
	public float TimeFactor = 1.0f;
	public float StanceTimer = 0.5f;
	public float FxDelay = 0.2f;
	
	
	public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
	{
		return CreateBuff<WinterChillBuff>(gameObject, buffStarter, instantStart);
	}
}
