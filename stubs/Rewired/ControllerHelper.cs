// Stand-in for Rewired's Rewired.ControllerHelper (ReInput.controllers): the keyboard, the mouse and
// the joysticks (none on this machine).
using System.Collections.Generic;

namespace Rewired
{
	public sealed class ControllerHelper
	{
		private readonly List<Joystick> _joysticks = new List<Joystick>();

		internal ControllerHelper()
		{
			Keyboard = new Keyboard();
			Mouse = new Mouse();
		}

		public Keyboard Keyboard { get; private set; }

		public Mouse Mouse { get; private set; }

		public IList<Joystick> Joysticks
		{
			get { return _joysticks.AsReadOnly(); }
		}

		public int joystickCount
		{
			get { return _joysticks.Count; }
		}

		// Null when there is no joystick at that index.
		public Joystick GetJoystick(int index)
		{
			return index >= 0 && index < _joysticks.Count ? _joysticks[index] : null;
		}
	}
}
