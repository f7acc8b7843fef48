// This file is auto-generated. Do not modify or move this file.

using System;

#pragma warning disable 0219

/// <summary>
/// This class contains the Action id's which match id's on your Rewired.Player actions.
///
/// How it works:
/// You can reference these in any script to refer to an action id in a way that is more readable than just a number.
/// WARNING: Do not modify this manually! Instead, use the Rewired Editor.
/// </summary>
public static class RewiredActions {
    /// <summary>
    /// Ids must match the Rewired editor's actions. They have gaps, as 3 and 5 are unused, so do
    /// not loop from 0 to a count. Their order here is not their numeric order: 15 and 16 sit
    /// between 7 and 8.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Left Hit")]
    public const int LeftHit = 0;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Right Hit")]
    public const int RightHit = 1;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Left Mouse")]
    public const int Mouse0 = 2;
    /// <summary>
    /// The friendly name is "Mouse 1" but the id is 4.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Mouse 1")]
    public const int Mouse1 = 4;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Mouse 2")]
    public const int Mouse2 = 6;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Gamepad Scroll Vertical")]
    public const int GamepadScrollVertical = 7;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Mouse Scroll Vertical")]
    public const int MouseScrollVertical = 15;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Gamepad Scroll Horizontal")]
    public const int GamepadScrollHorizontal = 8;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Mouse Scroll Horizontal")]
    public const int MouseScrollHorizontal = 16;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Move Vertical")]
    public const int MoveVertical = 9;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Move Horizontal")]
    public const int MoveHorizontal = 10;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Pause")]
    public const int Pause = 11;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Back")]
    public const int Back = 12;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Left Tab")]
    public const int LeftTab = 13;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Right Tab")]
    public const int RightTab = 14;
}
