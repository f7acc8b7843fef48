// Stand-in for Json.NET's JsonWriter under the game's renamed namespace Newtonsoft2.Json: the real
// Newtonsoft.Json writer, passed through the game's converters.
namespace Newtonsoft2.Json
{
	public class JsonWriter
	{
		internal JsonWriter(Newtonsoft.Json.JsonWriter real)
		{
			Real = real;
		}

		internal Newtonsoft.Json.JsonWriter Real { get; private set; }
	}
}
