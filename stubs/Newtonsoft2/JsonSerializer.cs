// Stand-in for Json.NET's JsonSerializer under the game's renamed namespace Newtonsoft2.Json: the real
// Newtonsoft.Json serializer, passed through the game's converters.
namespace Newtonsoft2.Json
{
	public class JsonSerializer
	{
		internal JsonSerializer(Newtonsoft.Json.JsonSerializer real)
		{
			Real = real;
		}

		internal Newtonsoft.Json.JsonSerializer Real { get; private set; }
	}
}
