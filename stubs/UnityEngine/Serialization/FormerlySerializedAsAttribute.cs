// Stand-in for Unity's UnityEngine.Serialization.FormerlySerializedAsAttribute: the field's older
// serialized name (no data here uses it).
using System;

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName)
		{
		}
	}
}
