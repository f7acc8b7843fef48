// Stand-in for Unity's UnityEngine.DisallowMultipleComponent (an editor rule; no behaviour here).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	public sealed class DisallowMultipleComponent : Attribute
	{
	}
}
