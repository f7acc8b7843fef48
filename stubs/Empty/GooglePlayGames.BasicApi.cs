// Stand-in for the namespace GooglePlayGames.BasicApi, which the game imports and does not use: an empty namespace that a
// referencing assembly can import (it needs one type in it to exist in metadata).
namespace GooglePlayGames.BasicApi
{
	internal static class NamespaceMarker
	{
	}
}
