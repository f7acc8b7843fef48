using UnityEngine;

/// <summary>
/// Buff settings whose CreateBuff attaches a TornadoBuff. It holds timers for the skill, character
/// disappearance, all-enemies-dead, enemy move delay and effect soft removal, plus tornado, meat
/// and enemy effect prefabs.
/// </summary>
public class TornadoBuffProfile : BuffProfile
{
    public float Timer = 3.0f;
    public float CharacterDisappearTimer;
    public float AllEnemyDeadTime = 2.5f;
    public float EnemyMoveDelay = 1.0f;
    public float EffectSoftRemoveTimer = 1.0f;
    public GameObject TornadoEffectPrefab;
    public GameObject MeatEffectPrefab;
    public GameObject EnemyEffectPrefab;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<TornadoBuff>(gameObject, buffStarter, instantStart);
    }
}
