// Stand-in for Rewired's Rewired.Joystick: a gamepad. This machine has none, so ReInput.controllers
// lists no joystick; the type exists for the code that handles one.
using System.Collections.Generic;

namespace Rewired
{
	public sealed class Joystick
	{
		internal Joystick()
		{
		}

		public float GetLastTimeAnyAxisActive()
		{
			return 0f;
		}

		public IEnumerable<ControllerPollingInfo> PollForAllElements()
		{
			return new ControllerPollingInfo[0];
		}
	}
}
