/*
 * Turns mouse or touch presses into left or right taps by screen half, ignoring presses over the
 * UI. Nothing is reported while the game is paused, the level is complete or the game is over.
 */
using UnityEngine;

public class TouchController : InputcontrollerBase
{
    protected override void OnUpdate()
    {
        var global = Global.Instance;
        if (global.GamePause || global.IsLevelComplete || global.IsGameOver)
        {
            return;
        }

        if (UICamera.Raycast(Input.mousePosition))
        {
            return;
        }

        // This is half the width in whole pixels, and a press at exactly that x counts as left.
        // Example: on a 1080-wide screen the split is at 540.
        int width = Screen.width / 2;

        for (int i = 0; i < 3; i++)
        {
            if (!Input.GetMouseButtonDown(i))
            {
                continue;
            }

            if (Input.mousePosition.x <= width)
            {
                OnLeftTouch();
            }
            else
            {
                OnRightTouch();
            }

            // Only the first of buttons 0 to 2 pressed this frame is reported.
            break;
        }
    }
}
