// Stand-in for the namespace Rewired.Utils.Classes.Utility, which the game imports and does not use: an empty namespace that a
// referencing assembly can import (it needs one type in it to exist in metadata).
namespace Rewired.Utils.Classes.Utility
{
	internal static class NamespaceMarker
	{
	}
}
