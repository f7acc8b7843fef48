// Stand-in for Json.NET's JsonSerializerSettings under the game's renamed namespace Newtonsoft2.Json:
// the settings the game sets, turned into real Newtonsoft.Json settings for each call (the game's
// error handler, converters and contract resolver are bridged to the real library).
using System;
using System.Collections.Generic;
using Newtonsoft2.Json.Serialization;

namespace Newtonsoft2.Json
{
	public class JsonSerializerSettings
	{
		public JsonSerializerSettings()
		{
			Converters = new List<JsonConverter>();
		}

		public TypeNameHandling TypeNameHandling { get; set; }

		public EventHandler<ErrorEventArgs> Error { get; set; }

		public IList<JsonConverter> Converters { get; set; }

		public DefaultContractResolver ContractResolver { get; set; }

		internal static Newtonsoft.Json.JsonSerializerSettings ToReal(JsonSerializerSettings settings)
		{
			if (settings == null)
			{
				return null;
			}
			var real = new Newtonsoft.Json.JsonSerializerSettings
			{
				TypeNameHandling = (Newtonsoft.Json.TypeNameHandling)settings.TypeNameHandling
			};
			var error = settings.Error;
			if (error != null)
			{
				real.Error = (sender, args) => error(sender, new ErrorEventArgs(args));
			}
			if (settings.Converters != null)
			{
				foreach (var converter in settings.Converters)
				{
					real.Converters.Add(converter.Real);
				}
			}
			if (settings.ContractResolver != null)
			{
				real.ContractResolver = settings.ContractResolver.Real;
			}
			return real;
		}
	}
}
