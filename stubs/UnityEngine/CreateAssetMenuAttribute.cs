// Stand-in for Unity's UnityEngine.CreateAssetMenuAttribute (an editor menu entry; no behaviour).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
	}
}
