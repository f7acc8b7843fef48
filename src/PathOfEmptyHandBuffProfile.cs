using UnityEngine;

/// <summary>
/// Buff settings with no fields of its own; CreateBuff attaches a PathOfEmptyHandBuff.
/// </summary>
public class PathOfEmptyHandBuffProfile : BuffProfile
{
    public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
    {
        return CreateBuff<PathOfEmptyHandBuff>(gameObject, buffStarter, instantStart);
    }
}
