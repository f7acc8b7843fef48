// Stand-in for Json.NET's Serialization.JsonProperty under the game's renamed namespace
// Newtonsoft2.Json.Serialization: the real property contract, whose ShouldSerialize the game sets.
using System;

namespace Newtonsoft2.Json.Serialization
{
	public class JsonProperty
	{
		internal JsonProperty(Newtonsoft.Json.Serialization.JsonProperty real)
		{
			Real = real;
		}

		internal Newtonsoft.Json.Serialization.JsonProperty Real { get; private set; }

		public Predicate<object> ShouldSerialize
		{
			get { return Real.ShouldSerialize; }
			set { Real.ShouldSerialize = value; }
		}
	}
}
