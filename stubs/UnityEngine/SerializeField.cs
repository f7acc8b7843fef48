// Stand-in for Unity's SerializeField attribute: a private field that Unity serializes.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
