// Stand-in for Rewired's Rewired.ActionElementMap: one binding in a controller map, an action bound to
// a key or button, with the id the map gave it.
using System.Text;
using UnityEngine;

namespace Rewired
{
	public sealed class ActionElementMap
	{
		private static int _nextId = 1;

		internal ActionElementMap(ElementAssignment assignment)
		{
			id = _nextId++;
			actionId = assignment.actionId;
			elementType = assignment.elementType;
			elementIdentifierId = assignment.elementIdentifierId;
			axisRange = assignment.axisRange;
			keyCode = assignment.keyboardKey;
			axisContribution = assignment.axisContribution;
			invert = assignment.invert;
		}

		public int id { get; private set; }

		public AxisRange axisRange { get; private set; }

		// A readable name of the bound element: "Left Arrow", "Escape", "Mouse Button 1".
		public string elementIdentifierName
		{
			get
			{
				if (keyCode == KeyCode.None)
				{
					return "Mouse Button " + elementIdentifierId;
				}
				var raw = keyCode.ToString();
				var name = new StringBuilder(raw.Length + 4);
				for (int i = 0; i < raw.Length; i++)
				{
					if (i > 0 && char.IsUpper(raw[i]) && char.IsLower(raw[i - 1]))
					{
						name.Append(' ');
					}
					name.Append(raw[i]);
				}
				return name.ToString();
			}
		}

		internal int actionId { get; private set; }

		internal ControllerElementType elementType { get; private set; }

		internal int elementIdentifierId { get; private set; }

		internal KeyCode keyCode { get; private set; }

		internal Pole axisContribution { get; private set; }

		internal bool invert { get; private set; }
	}
}
