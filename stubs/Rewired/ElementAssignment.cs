// Stand-in for Rewired's Rewired.ElementAssignment: the description of one binding to create in, or
// replace in, a controller map (elementMapId names the map entry to replace).
using UnityEngine;

namespace Rewired
{
	public struct ElementAssignment
	{
		internal readonly ControllerElementType elementType;
		internal readonly int elementIdentifierId;
		internal readonly AxisRange axisRange;
		internal readonly KeyCode keyboardKey;
		internal readonly int actionId;
		internal readonly Pole axisContribution;
		internal readonly bool invert;

		public int elementMapId;

		public ElementAssignment(ControllerType type, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange,
			KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, bool invert)
		{
			this.elementType = elementType;
			this.elementIdentifierId = elementIdentifierId;
			this.axisRange = axisRange;
			this.keyboardKey = keyboardKey;
			this.actionId = actionId;
			this.axisContribution = axisContribution;
			this.invert = invert;
			elementMapId = 0;
		}
	}
}
