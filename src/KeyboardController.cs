using UnityEngine;

/// <summary>
/// Polls no input each frame; only the base listener list and gating apply.
/// </summary>
public class KeyboardController : InputcontrollerBase
{
    protected override void OnUpdate()
    {
    }
}
