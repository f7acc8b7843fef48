// Stand-in for Unity's UnityEngine.PropertyAttribute: the base of attributes that change how the
// inspector draws a field (no behaviour here).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
	}
}
