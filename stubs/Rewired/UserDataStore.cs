// Stand-in for Rewired's user data store (ReInput.userDataStore, PlayerPrefs flavour): saves the
// player's keyboard map to PlayerPrefs and loads it back; with nothing saved, Load restores the default
// layout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public sealed class UserDataStore
	{
		private const string KeyboardMapKey = "Rewired.Player0.KeyboardMap";

		private readonly Player _player;

		internal UserDataStore(Player player)
		{
			_player = player;
		}

		// One entry a binding: "actionId,elementType,elementIdentifierId,keyCode,axisRange,pole,invert".
		public void Save()
		{
			// Only player 0's keyboard map is saved, in this stub's own comma list; Rewired's
			// PlayerPrefs data store also saves joystick and mouse maps, as XML.
			if (_player.keyboardMap == null)
			{
				return;
			}
			var entries = _player.keyboardMap.AllMaps.Select(m => string.Join(",",
				m.actionId.ToString(CultureInfo.InvariantCulture),
				((int)m.elementType).ToString(CultureInfo.InvariantCulture),
				m.elementIdentifierId.ToString(CultureInfo.InvariantCulture),
				((int)m.keyCode).ToString(CultureInfo.InvariantCulture),
				((int)m.axisRange).ToString(CultureInfo.InvariantCulture),
				((int)m.axisContribution).ToString(CultureInfo.InvariantCulture),
				m.invert ? "1" : "0"));
			PlayerPrefs.SetString(KeyboardMapKey, string.Join(";", entries));
			PlayerPrefs.Save();
		}

		public void Load()
		{
			_player.keyboardMap = new ControllerMap(PlayerPrefs.HasKey(KeyboardMapKey)
				? Parse(PlayerPrefs.GetString(KeyboardMapKey))
				: InputConfiguration.DefaultKeyboardLayout());
		}

		private static List<ElementAssignment> Parse(string saved)
		{
			var result = new List<ElementAssignment>();
			foreach (var entry in saved.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var f = entry.Split(',').Select(v => int.Parse(v, CultureInfo.InvariantCulture)).ToArray();
				result.Add(new ElementAssignment(ControllerType.Keyboard, (ControllerElementType)f[1], f[2], (AxisRange)f[4],
					(KeyCode)f[3], ModifierKeyFlags.None, f[0], (Pole)f[5], f[6] != 0));
			}
			return result;
		}
	}
}
