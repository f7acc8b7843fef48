// Stand-in for Rewired's Rewired.Keyboard: the keyboard, read from the stand-in engine's Input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public sealed class Keyboard
	{
		private static readonly KeyCode[] Keys = Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>().Distinct()
			.Where(k => k != KeyCode.None && !k.ToString().StartsWith("Mouse") && !k.ToString().StartsWith("Joystick")).ToArray();

		private static readonly KeyCode[] ModifierKeys =
		{
			KeyCode.LeftShift, KeyCode.RightShift, KeyCode.LeftControl, KeyCode.RightControl,
			KeyCode.LeftAlt, KeyCode.RightAlt, KeyCode.LeftCommand, KeyCode.RightCommand
		};

		internal Keyboard()
		{
		}

		// Every key held now, in key code order.
		public IEnumerable<ControllerPollingInfo> PollForAllKeys()
		{
			return Keys.Where(k => Input.GetKey(k)).Select(k => new ControllerPollingInfo(ControllerElementType.Button, (int)k, k)).ToList();
		}

		public static bool IsModifierKey(KeyCode keyCode)
		{
			return Array.IndexOf(ModifierKeys, keyCode) >= 0;
		}
	}
}
