// Stand-in for the namespace OnePF, which the game imports and does not use: an empty namespace that a
// referencing assembly can import (it needs one type in it to exist in metadata).
namespace OnePF
{
	internal static class NamespaceMarker
	{
	}
}
