// Stand-in for Json.NET's Converters.JavaScriptDateTimeConverter under the game's renamed namespace
// Newtonsoft2.Json.Converters (dates as "new Date(ms)"): the real Newtonsoft.Json converter does the
// reading and writing.
using System;

namespace Newtonsoft2.Json.Converters
{
	public class JavaScriptDateTimeConverter : DateTimeConverterBase
	{
		private readonly Newtonsoft.Json.Converters.JavaScriptDateTimeConverter _converter = new Newtonsoft.Json.Converters.JavaScriptDateTimeConverter();

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			_converter.WriteJson(writer.Real, value, serializer.Real);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			return _converter.ReadJson(reader.Real, objectType, existingValue, serializer.Real);
		}
	}
}
