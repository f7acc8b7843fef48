// Stand-in for Json.NET's JsonConvert under the game's renamed namespace Newtonsoft2.Json: the work is
// done by the real Newtonsoft.Json.JsonConvert with the settings mapped onto Newtonsoft.Json's.
namespace Newtonsoft2.Json
{
	public static class JsonConvert
	{
		public static string SerializeObject(object value, Formatting formatting, JsonSerializerSettings settings)
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(value, (Newtonsoft.Json.Formatting)formatting, JsonSerializerSettings.ToReal(settings));
		}

		public static T DeserializeObject<T>(string value, JsonSerializerSettings settings)
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value, JsonSerializerSettings.ToReal(settings));
		}
	}
}
