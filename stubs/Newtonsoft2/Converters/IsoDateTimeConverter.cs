// Stand-in for Json.NET's Converters.IsoDateTimeConverter under the game's renamed namespace
// Newtonsoft2.Json.Converters: the real Newtonsoft.Json converter does the reading and writing.
using System;
using System.Globalization;

namespace Newtonsoft2.Json.Converters
{
	public class IsoDateTimeConverter : DateTimeConverterBase
	{
		private readonly Newtonsoft.Json.Converters.IsoDateTimeConverter _converter = new Newtonsoft.Json.Converters.IsoDateTimeConverter();

		public CultureInfo Culture
		{
			get { return _converter.Culture; }
			set { _converter.Culture = value; }
		}

		public string DateTimeFormat
		{
			get { return _converter.DateTimeFormat; }
			set { _converter.DateTimeFormat = value; }
		}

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
