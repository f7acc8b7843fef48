// Stand-in for the enums of Json.NET under the game's renamed root namespace Newtonsoft2.Json
// (Formatting, TypeNameHandling, JsonToken, MemberSerialization). The values are Newtonsoft.Json's, so
// they convert both ways by cast; only the names the game uses are declared.
namespace Newtonsoft2.Json
{
	public enum Formatting
	{
		None = (int)Newtonsoft.Json.Formatting.None,
		Indented = (int)Newtonsoft.Json.Formatting.Indented
	}

	public enum TypeNameHandling
	{
		All = (int)Newtonsoft.Json.TypeNameHandling.All
	}

	public enum JsonToken
	{
		StartConstructor = (int)Newtonsoft.Json.JsonToken.StartConstructor
	}

	public enum MemberSerialization
	{
	}
}
