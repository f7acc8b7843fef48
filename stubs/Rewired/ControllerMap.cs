// Stand-in for Rewired's Rewired.ControllerMap: a player's bindings for one controller, which the key
// remapping screen lists, creates, replaces and deletes.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
	public sealed class ControllerMap
	{
		private readonly List<ActionElementMap> _elementMaps;

		internal ControllerMap(IEnumerable<ElementAssignment> assignments)
		{
			_elementMaps = assignments.Select(a => new ActionElementMap(a)).ToList();
		}

		internal IEnumerable<ActionElementMap> AllMaps
		{
			get { return _elementMaps; }
		}

		// A snapshot in map order, so the caller may change the map while it walks the result.
		public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId)
		{
			return _elementMaps.Where(m => m.actionId == actionId).ToList();
		}

		public bool CreateElementMap(ElementAssignment assignment)
		{
			_elementMaps.Add(new ActionElementMap(assignment));
			return true;
		}

		// The replaced entry gives way to a new one with a new id, in the same place.
		public bool ReplaceElementMap(ElementAssignment assignment)
		{
			int index = _elementMaps.FindIndex(m => m.id == assignment.elementMapId);
			if (index < 0)
			{
				return false;
			}
			_elementMaps[index] = new ActionElementMap(assignment);
			return true;
		}

		public bool DeleteElementMap(int elementMapId)
		{
			return _elementMaps.RemoveAll(m => m.id == elementMapId) > 0;
		}
	}
}
