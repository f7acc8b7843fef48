// Stand-in for the namespace UnityEngine.Events, which the game imports and does not use: an empty namespace that a
// referencing assembly can import (it needs one type in it to exist in metadata).
namespace UnityEngine.Events
{
	internal static class NamespaceMarker
	{
	}
}
