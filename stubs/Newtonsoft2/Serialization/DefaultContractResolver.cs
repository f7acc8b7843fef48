// Stand-in for Json.NET's Serialization.DefaultContractResolver under the game's renamed namespace
// Newtonsoft2.Json.Serialization: the base of the game's resolver. Real is a Newtonsoft.Json resolver
// that uses DefaultMembersSearchFlags and hands each CreateProperty to this resolver's override, whose
// base call gets the real library's own property contract.
using System.Reflection;

namespace Newtonsoft2.Json.Serialization
{
	public class DefaultContractResolver
	{
		private readonly Bridge _real;

		public DefaultContractResolver()
		{
			_real = new Bridge(this);
		}

		internal Newtonsoft.Json.Serialization.IContractResolver Real
		{
			get { return _real; }
		}

#pragma warning disable 618 // Json.NET marks the member search flags obsolete; it still honours them.
		public BindingFlags DefaultMembersSearchFlags
		{
			get { return _real.DefaultMembersSearchFlags; }
			set { _real.DefaultMembersSearchFlags = value; }
		}
#pragma warning restore 618

		protected virtual JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			return new JsonProperty(_real.BaseCreateProperty(member, (Newtonsoft.Json.MemberSerialization)memberSerialization));
		}

		private sealed class Bridge : Newtonsoft.Json.Serialization.DefaultContractResolver
		{
			private readonly DefaultContractResolver _owner;

			public Bridge(DefaultContractResolver owner)
			{
				_owner = owner;
			}

			public Newtonsoft.Json.Serialization.JsonProperty BaseCreateProperty(MemberInfo member,
				Newtonsoft.Json.MemberSerialization memberSerialization)
			{
				return base.CreateProperty(member, memberSerialization);
			}

			protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member,
				Newtonsoft.Json.MemberSerialization memberSerialization)
			{
				return _owner.CreateProperty(member, (MemberSerialization)memberSerialization).Real;
			}
		}
	}
}
