// Stand-in for the namespace Pathfinding, which the game imports and does not use: an empty namespace that a
// referencing assembly can import (it needs one type in it to exist in metadata).
namespace Pathfinding
{
	internal static class NamespaceMarker
	{
	}
}
