// Stand-in for the Facebook SDK example kit's Facebook.Unity.Example.LogView: the example menus' log,
// written to the console.
using UnityEngine;

namespace Facebook.Unity.Example
{
	public static class LogView
	{
		public static void AddLog(string log)
		{
			Debug.Log(log);
		}
	}
}
