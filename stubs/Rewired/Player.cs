// Stand-in for Rewired's Rewired.Player: a player's actions, read each frame from the stand-in
// engine's Input through the player's keyboard map, the mouse buttons behind "Mouse0/1/2" and the
// mouse wheel.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public sealed class Player
	{
		internal Player()
		{
			controllers = new ControllerHelper(this);
		}

		public ControllerHelper controllers { get; private set; }

		// Null after ClearAllMaps until the user data store loads it again.
		internal ControllerMap keyboardMap { get; set; }

		public bool GetButtonDown(int actionId)
		{
			int mouseButton;
			if (InputConfiguration.MouseButtons.TryGetValue(actionId, out mouseButton) && Input.GetMouseButtonDown(mouseButton))
			{
				return true;
			}
			return KeyMaps(actionId).Any(m => Input.GetKeyDown(m.keyCode));
		}

		public bool GetButtonDown(string actionName)
		{
			var action = InputConfiguration.FindAction(actionName);
			return action != null && GetButtonDown(action.id);
		}

		private bool GetButton(int actionId)
		{
			int mouseButton;
			if (InputConfiguration.MouseButtons.TryGetValue(actionId, out mouseButton) && Input.GetMouseButton(mouseButton))
			{
				return true;
			}
			return KeyMaps(actionId).Any(m => Input.GetKey(m.keyCode));
		}

		public bool GetButton(string actionName)
		{
			var action = InputConfiguration.FindAction(actionName);
			return action != null && GetButton(action.id);
		}

		private bool GetButtonUp(int actionId)
		{
			int mouseButton;
			if (InputConfiguration.MouseButtons.TryGetValue(actionId, out mouseButton) && Input.GetMouseButtonUp(mouseButton))
			{
				return true;
			}
			return KeyMaps(actionId).Any(m => Input.GetKeyUp(m.keyCode));
		}

		public bool GetButtonUp(string actionName)
		{
			var action = InputConfiguration.FindAction(actionName);
			return action != null && GetButtonUp(action.id);
		}

		// -1..1: each held key pushes its action's axis towards its pole; the mouse wheel drives its
		// axis action.
		private float GetAxis(int actionId)
		{
			string mouseAxis;
			float value = InputConfiguration.MouseAxes.TryGetValue(actionId, out mouseAxis) ? Input.GetAxis(mouseAxis) : 0f;
			foreach (var map in KeyMaps(actionId))
			{
				if (Input.GetKey(map.keyCode))
				{
					float push = map.axisContribution == Pole.Positive ? 1f : -1f;
					value += map.invert ? -push : push;
				}
			}
			return Mathf.Clamp(value, -1f, 1f);
		}

		public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId)
		{
			return new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId));
		}

		private IEnumerable<ActionElementMap> KeyMaps(int actionId)
		{
			if (keyboardMap == null)
			{
				return Enumerable.Empty<ActionElementMap>();
			}
			return keyboardMap.AllMaps.Where(m => m.actionId == actionId && m.keyCode != KeyCode.None);
		}

		public sealed class ControllerHelper
		{
			internal ControllerHelper(Player player)
			{
				maps = new MapHelper(player);
			}

			public MapHelper maps { get; private set; }

			public sealed class MapHelper
			{
				private readonly Player _player;

				internal MapHelper(Player player)
				{
					_player = player;
				}

				// The player has one keyboard map (category 0, layout 0) and, with no joystick here, no
				// joystick map.
				public ControllerMap GetMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
				{
					if (controllerType == ControllerType.Keyboard && controllerId == 0 && categoryId == 0 && layoutId == 0)
					{
						return _player.keyboardMap;
					}
					return null;
				}

				public void ClearAllMaps(bool userAssignableOnly)
				{
					_player.keyboardMap = null;
				}
			}
		}
	}
}
