// Stand-in for Rewired's Rewired.ModifierKeyFlags: the modifier keys of a keyboard assignment (the game
// passes none).
using System;

namespace Rewired
{
	[Flags]
	public enum ModifierKeyFlags
	{
		None = 0
	}
}
