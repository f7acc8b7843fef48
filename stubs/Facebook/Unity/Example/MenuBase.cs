// Stand-in for the Facebook SDK example kit's Facebook.Unity.Example.MenuBase: the base of the SDK's
// IMGUI test menus. There is no IMGUI input here, so its buttons are never pressed.
using UnityEngine;

namespace Facebook.Unity.Example
{
	public abstract class MenuBase : MonoBehaviour
	{
		protected string Status { get; set; }

		protected abstract void GetGui();

		protected bool Button(string label)
		{
			return false;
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
