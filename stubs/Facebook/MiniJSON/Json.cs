// Stand-in for the Facebook SDK's Facebook.MiniJSON.Json: parses JSON into Dictionary<string, object>,
// List<object>, string, long, double, bool and null (null for text that is not JSON). The parsing is
// Newtonsoft.Json's.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
				{
					return ToObject(JToken.ReadFrom(reader));
				}
			}
			catch (JsonReaderException)
			{
				return null;
			}
		}

		private static object ToObject(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToObject(p.Value));
				case JTokenType.Array:
					return token.Select(ToObject).ToList();
				default:
					return ((JValue)token).Value;
			}
		}
	}
}
