// Stand-in for Rewired's Rewired.ControllerPollingInfo: the result of polling a device for the element
// being pressed (default: nothing found).
using UnityEngine;

namespace Rewired
{
	public struct ControllerPollingInfo
	{
		internal ControllerPollingInfo(ControllerElementType elementType, int elementIdentifierId, KeyCode keyboardKey)
		{
			success = true;
			this.elementType = elementType;
			this.elementIdentifierId = elementIdentifierId;
			this.keyboardKey = keyboardKey;
			axisPole = Pole.Positive;
		}

		public bool success { get; private set; }

		public ControllerElementType elementType { get; private set; }

		public int elementIdentifierId { get; private set; }

		public KeyCode keyboardKey { get; private set; }

		public Pole axisPole { get; private set; }
	}
}
