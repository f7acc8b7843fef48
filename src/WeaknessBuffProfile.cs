using UnityEngine;

/// <summary>
/// Buff settings whose CreateBuff attaches a WeaknessBuff. It holds start, skill, change and
/// background timers, a material profile and a replacement enemy profile.
/// </summary>
public class WeaknessBuffProfile : BuffProfile
{
    public float StartTimer;
    public float SkillTimer;
    public float ChangeTimer;
    public float BackgroundTimer;
    public MaterialProfile MaterialParam;
    public EnemyProfile GrayEnemyProfile;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<WeaknessBuff>(gameObject, buffStarter, instantStart);
    }
}
