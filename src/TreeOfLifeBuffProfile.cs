using UnityEngine;

/// <summary>
/// Buff settings whose CreateBuff attaches a TreeOfLifeBuff; holds a heal amount and a max-health
/// increase, both 1 by default.
/// </summary>
public class TreeOfLifeBuffProfile : BuffProfile
{
    public int HealedAmount = 1;
    public int MaxHealthAddAmount = 1;

    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<TreeOfLifeBuff>(gameObject, buffStarter, instantStart);
    }
}
