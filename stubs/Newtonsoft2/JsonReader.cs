// Stand-in for Json.NET's JsonReader under the game's renamed namespace Newtonsoft2.Json: the real
// Newtonsoft.Json reader, passed through the game's converters, with its current token.
namespace Newtonsoft2.Json
{
	public class JsonReader
	{
		internal JsonReader(Newtonsoft.Json.JsonReader real)
		{
			Real = real;
		}

		internal Newtonsoft.Json.JsonReader Real { get; private set; }

		public JsonToken TokenType
		{
			get { return (JsonToken)Real.TokenType; }
		}

		public object Value
		{
			get { return Real.Value; }
		}
	}
}
