/*
 * Draws a debug column each GUI pass showing whether joystick buttons 0 to 13 are held, the last
 * non-None key code seen, and the current event pressure, stacked top-down.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FatalFight
{
	class GamepadTester : MonoBehaviour
	{
		private int _currentY;
		private const int _startY = 10;
		private const int _stepY = 21;

		private KeyCode code;
		private float code2;

		private void OnGUI ()
		{
			// OnGUI can run several times per frame, once per GUI event, so the row position
			// restarts at the top on each call.
			_currentY = _startY;

			DrawButton (KeyCode.JoystickButton0);
			DrawButton (KeyCode.JoystickButton1);
			DrawButton (KeyCode.JoystickButton2);
			DrawButton (KeyCode.JoystickButton3);
			DrawButton (KeyCode.JoystickButton4);
			DrawButton (KeyCode.JoystickButton5);
			DrawButton (KeyCode.JoystickButton6);
			DrawButton (KeyCode.JoystickButton7);
			DrawButton (KeyCode.JoystickButton8);
			DrawButton (KeyCode.JoystickButton9);
			DrawButton (KeyCode.JoystickButton10);
			DrawButton (KeyCode.JoystickButton11);
			DrawButton (KeyCode.JoystickButton12);
			DrawButton (KeyCode.JoystickButton13);

			// Keeping the last non-None code keeps it on screen between key events.
			if (Event.current.keyCode != KeyCode.None)
				code = Event.current.keyCode;

			Label (code.ToString ());

			if (Event.current.pressure != 0)
				code2 = Event.current.pressure;

			Label (Event.current.pressure.ToString ());

			Debug.Log ("Current event detected: " + Event.current.keyCode);
		}

		private void DrawAxis (string axis)
		{
			Label (axis + " " + Input.GetAxis (axis));
		}

		private void DrawButton (KeyCode code)
		{
			Label (code + " " + (Input.GetKey (code) ? "True" : "False"));
		}

		/// <summary>
		/// Each label takes a 200x20 box and moves down 21 pixels, leaving a 1-pixel gap between
		/// rows.
		/// </summary>
		private void Label (string text)
		{
			UnityEngine.GUI.Label (new Rect (10, _currentY, 200, 20), text);
			_currentY += _stepY;
		}
	}
}
