// Part of the Rewired stand-in: the input configuration that Rewired's editor would hold, that is the
// actions (ids as in the game's RewiredActions) and the default keyboard layout, plus the mouse
// buttons behind the "Mouse0/1/2" actions and the mouse wheel behind "MouseScrollVertical".
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	internal static class InputConfiguration
	{
		public static readonly InputAction[] Actions =
		{
			new InputAction(0, "LeftHit", "Left Hit"),
			new InputAction(1, "RightHit", "Right Hit"),
			new InputAction(2, "Mouse0", "Left Mouse"),
			new InputAction(4, "Mouse1", "Mouse 1"),
			new InputAction(6, "Mouse2", "Mouse 2"),
			new InputAction(7, "GamepadScrollVertical", "Gamepad Scroll Vertical"),
			new InputAction(15, "MouseScrollVertical", "Mouse Scroll Vertical"),
			new InputAction(8, "GamepadScrollHorizontal", "Gamepad Scroll Horizontal"),
			new InputAction(16, "MouseScrollHorizontal", "Mouse Scroll Horizontal"),
			new InputAction(9, "MoveVertical", "Move Vertical"),
			new InputAction(10, "MoveHorizontal", "Move Horizontal"),
			new InputAction(11, "Pause", "Pause"),
			new InputAction(12, "Back", "Back"),
			new InputAction(13, "LeftTab", "Left Tab"),
			new InputAction(14, "RightTab", "Right Tab")
		};

		// Action id -> mouse button (Input.GetMouseButton index).
		public static readonly Dictionary<int, int> MouseButtons = new Dictionary<int, int>
		{
			{ 2, 0 },
			{ 4, 1 },
			{ 6, 2 }
		};

		// Action id -> Unity input axis of the mouse wheel.
		public static readonly Dictionary<int, string> MouseAxes = new Dictionary<int, string>
		{
			{ 15, "Mouse ScrollWheel" }
		};

		// The keyboard map a new player starts with: hits on the arrows, scroll on the arrows, the
		// cursor on WASD, P pauses, Escape goes back, Q/E switch tabs.
		public static List<ElementAssignment> DefaultKeyboardLayout()
		{
			return new List<ElementAssignment>
			{
				Key(0, KeyCode.LeftArrow, Pole.Positive),
				Key(1, KeyCode.RightArrow, Pole.Positive),
				Key(7, KeyCode.UpArrow, Pole.Positive),
				Key(7, KeyCode.DownArrow, Pole.Negative),
				Key(8, KeyCode.RightArrow, Pole.Positive),
				Key(8, KeyCode.LeftArrow, Pole.Negative),
				Key(9, KeyCode.W, Pole.Positive),
				Key(9, KeyCode.S, Pole.Negative),
				Key(10, KeyCode.D, Pole.Positive),
				Key(10, KeyCode.A, Pole.Negative),
				Key(11, KeyCode.P, Pole.Positive),
				Key(12, KeyCode.Escape, Pole.Positive),
				Key(13, KeyCode.Q, Pole.Positive),
				Key(14, KeyCode.E, Pole.Positive)
			};
		}

		public static InputAction FindAction(string name)
		{
			foreach (var action in Actions)
			{
				if (action.name == name)
				{
					return action;
				}
			}
			return null;
		}

		private static ElementAssignment Key(int actionId, KeyCode key, Pole pole)
		{
			return new ElementAssignment(ControllerType.Keyboard, ControllerElementType.Button, (int)key, AxisRange.Full, key,
				ModifierKeyFlags.None, actionId, pole, false);
		}
	}
}
