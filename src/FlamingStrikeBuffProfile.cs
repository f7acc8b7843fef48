using UnityEngine;

/// <summary>
/// Buff settings with no fields of its own; CreateBuff attaches a FlamingStrikeBuff through the
/// base helper.
/// </summary>
public class FlamingStrikeBuffProfile : BuffProfile
{
    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<FlamingStrikeBuff>(gameObject, buffStarter, instantStart);
    }
}
