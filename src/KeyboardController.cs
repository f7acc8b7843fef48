using UnityEngine;

/// <summary>
/// Taps from the keyboard or gamepad: Rewired's left and right hit actions, at most one a frame.
/// </summary>
public class KeyboardController : InputcontrollerBase
{
    protected override void OnUpdate()
    {
        if (InputHelper.LeftHitDown)
        {
            OnLeftTouch();
        }
        else if (InputHelper.RightHitDown)
        {
            OnRightTouch();
        }
    }
}
