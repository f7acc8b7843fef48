/*
 * Buff settings whose CreateBuff attaches a HellfireBuff. It holds duration and kill-range bounds,
 * burn time, and a heal amount tied to a kill count.
 */
using UnityEngine;

public class HellfireBuffProfile : BuffProfile
{
    /// <summary>
    /// Defaults give a 3 to 4 duration span and, below, a 2.3 to 3.0 kill-range span.
    /// </summary>
    public float MinDuration = 3.0f;
    public float MaxDuration = 4.0f;
    public int CharacterHeal = 1;
    public int CharacterHealKillCount = 6;
    public float BurnTime = 1.5f;
    public float MaxKillRange = 3.0f;
    public float MinKillRange = 2.3f;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<HellfireBuff>(gameObject, buffStarter, instantStart);
    }
}
