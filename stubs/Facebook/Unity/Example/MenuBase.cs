// Stand-in for the Facebook SDK example kit's Facebook.Unity.Example.MenuBase: the base of the SDK's
// IMGUI test menus, drawn in each GUI pass. Nothing is drawn headless; a button reports a press in
// the next GUI pass after a test pressed the button of that label (Press).
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
	public abstract class MenuBase : MonoBehaviour
	{
		private static readonly List<string> Pressed = new List<string>();

		protected string Status { get; set; }

		// Test hook: the player presses the menu button of that label.
		public static void Press(string label)
		{
			Pressed.Add(label);
		}

		protected abstract void GetGui();

		protected bool Button(string label)
		{
			return Pressed.Remove(label);
		}

		protected void HandleResult(IResult result)
		{
			Status = result.Error ?? "Success";
			LogView.AddLog(result.RawResult);
		}

		private void OnGUI()
		{
			GetGui();
		}
	}
}
