// Stand-in for Rewired's Rewired.MappingHelper (ReInput.mapping): the configured actions.
using System.Collections.Generic;

namespace Rewired
{
	public sealed class MappingHelper
	{
		internal MappingHelper()
		{
		}

		public IEnumerable<InputAction> Actions
		{
			get { return InputConfiguration.Actions; }
		}
	}
}
