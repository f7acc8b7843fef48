// Stand-in for the namespace Holoville.HOTween, which the game imports and does not use: an empty namespace that a
// referencing assembly can import (it needs one type in it to exist in metadata).
namespace Holoville.HOTween
{
	internal static class NamespaceMarker
	{
	}
}
