// Stand-in for the namespace UnityEngine.EventSystems, which the game imports and does not use: an empty namespace that a
// referencing assembly can import (it needs one type in it to exist in metadata).
namespace UnityEngine.EventSystems
{
	internal static class NamespaceMarker
	{
	}
}
