// Stand-in for Json.NET's JsonConverter under the game's renamed namespace Newtonsoft2.Json: the base of
// the game's converters. Real is a Newtonsoft.Json converter that hands the real library's calls to
// this converter's overrides.
using System;

namespace Newtonsoft2.Json
{
	public abstract class JsonConverter
	{
		private Newtonsoft.Json.JsonConverter _real;

		internal Newtonsoft.Json.JsonConverter Real
		{
			get { return _real ?? (_real = new Bridge(this)); }
		}

		public abstract void WriteJson(JsonWriter writer, object value, JsonSerializer serializer);

		public abstract object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer);

		public abstract bool CanConvert(Type objectType);

		private sealed class Bridge : Newtonsoft.Json.JsonConverter
		{
			private readonly JsonConverter _owner;

			public Bridge(JsonConverter owner)
			{
				_owner = owner;
			}

			public override bool CanConvert(Type objectType)
			{
				return _owner.CanConvert(objectType);
			}

			public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
			{
				_owner.WriteJson(new JsonWriter(writer), value, new JsonSerializer(serializer));
			}

			public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue,
				Newtonsoft.Json.JsonSerializer serializer)
			{
				return _owner.ReadJson(new JsonReader(reader), objectType, existingValue, new JsonSerializer(serializer));
			}
		}
	}
}
