// Stand-in for Rewired's Rewired.Dev.ActionIdFieldInfoAttribute: the marker Rewired's generated
// action-id constants carry. It holds its two names and does nothing else.
using System;

namespace Rewired.Dev
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ActionIdFieldInfoAttribute : Attribute
	{
		public string categoryName;
		public string friendlyName;
	}
}
