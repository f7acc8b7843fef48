// Stand-in for the MiniJSON helper shipped with Unity IAP, MiniJsonExtensions: HashtableFromJson parses
// a JSON object into a Hashtable (objects as Hashtable, arrays as ArrayList, numbers as long or
// double); null for text that is not a JSON object. The parsing is Newtonsoft.Json's.
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class MiniJsonExtensions
{
	public static Hashtable HashtableFromJson(this string json)
	{
		if (json == null)
		{
			return null;
		}
		try
		{
			using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
			{
				return ToObject(JToken.ReadFrom(reader)) as Hashtable;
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
				var table = new Hashtable();
				foreach (var property in ((JObject)token).Properties())
				{
					table[property.Name] = ToObject(property.Value);
				}
				return table;
			case JTokenType.Array:
				var list = new ArrayList();
				foreach (var item in token)
				{
					list.Add(ToObject(item));
				}
				return list;
			default:
				return ((JValue)token).Value;
		}
	}
}
