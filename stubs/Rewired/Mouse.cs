// Stand-in for Rewired's Rewired.Mouse: the mouse, read from the stand-in engine's Input.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public sealed class Mouse
	{
		private Vector2 _lastPosition;
		private float _lastMoveTime;

		internal Mouse()
		{
		}

		public Vector2 screenPosition
		{
			get { return Input.mousePosition; }
		}

		// The time the pointer was last seen to move (it is sampled on each call).
		public float GetLastTimeAnyAxisActive()
		{
			Vector2 position = Input.mousePosition;
			if (position != _lastPosition)
			{
				_lastPosition = position;
				_lastMoveTime = Time.realtimeSinceStartup;
			}
			return _lastMoveTime;
		}

		// Every button held now: 0 left, 1 right, 2 middle.
		public IEnumerable<ControllerPollingInfo> PollForAllButtons()
		{
			var result = new List<ControllerPollingInfo>();
			for (int button = 0; button < 3; button++)
			{
				if (Input.GetMouseButton(button))
				{
					result.Add(new ControllerPollingInfo(ControllerElementType.Button, button, KeyCode.None));
				}
			}
			return result;
		}
	}
}
