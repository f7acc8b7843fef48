/*
 * Buff settings whose CreateBuff attaches a HiddenPerfectionBuff.
 */
using System;
using System.Collections.Generic;

public class HiddenPerfectionBuffProfile : BuffProfile
{
    public List<BuffPower> BuffPowers = new List<BuffPower>();

    public override AbstractBuff CreateBuff(UnityEngine.GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<HiddenPerfectionBuff>(gameObject, buffStarter, instantStart);
    }

    /// <summary>
    /// Pairs another buff profile with a multiplier increase, which defaults to 4.
    /// </summary>
    [Serializable]
    public class BuffPower
    {
        public BuffProfile Buff;
        public int MultiplierIncrease = 4;
    }
}
