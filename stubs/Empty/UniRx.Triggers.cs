// Stand-in for the namespace UniRx.Triggers, which the game imports and does not use: an empty namespace that a
// referencing assembly can import (it needs one type in it to exist in metadata).
namespace UniRx.Triggers
{
	internal static class NamespaceMarker
	{
	}
}
