// Stand-in for Json.NET's Converters.DateTimeConverterBase under the game's renamed namespace
// Newtonsoft2.Json.Converters: a converter for DateTime and DateTimeOffset values.
using System;

namespace Newtonsoft2.Json.Converters
{
	public abstract class DateTimeConverterBase : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(DateTime) || objectType == typeof(DateTime?)
				|| objectType == typeof(DateTimeOffset) || objectType == typeof(DateTimeOffset?);
		}
	}
}
