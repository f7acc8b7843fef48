// Stand-in for Unity's UnityEngine.ExecuteInEditMode (editor-only; no behaviour here).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
