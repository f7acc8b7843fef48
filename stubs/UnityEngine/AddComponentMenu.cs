// Stand-in for Unity's UnityEngine.AddComponentMenu (an editor menu entry; no behaviour).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}
}
