// Stand-in for Unity's UnityEngine.Serialization.FormerlySerializedAsAttribute: the field's older
// serialized name.
using System;

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		private readonly string _oldName;

		public FormerlySerializedAsAttribute(string oldName)
		{
			_oldName = oldName;
		}

		public string oldName { get { return _oldName; } }
	}
}
