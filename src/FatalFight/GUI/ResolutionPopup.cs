/*
 * Fills a scrollable popup list with screen resolutions as "width x height" strings and marks the
 * current screen size. On selection, it parses the chosen string back into the width and height
 * stored in GameSettings.
 */
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace FatalFight.GUI
{
	public class ResolutionPopup : MonoBehaviour
	{
		[SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)] private ScrollablePopupList _popup;

		private void Awake()
		{
			// In the editor, it generates between 0 and 24 sample entries, each i*200 by i*100;
			// for example, index 3 gives 600 x 300.
			var resolutions = Application.isEditor
				? Enumerable.Range(0, UnityEngine.Random.Range(0, 25)).Select(i => new Resolution {width = i*200, height = i*100, refreshRate = 60})
				: Screen.resolutions;

			_popup.ElementStrings =
				resolutions
				.Select(r => r.width + " x " + r.height)
				.ToList();

			_popup.CurrentValue = Screen.width + " x " + Screen.height;

			_popup.OnElementSelected += PopupOnOnElementSelected;
		}

		private void PopupOnOnElementSelected(string resStr)
		{
			// Splitting "1920 x 1080" on " x " yields 1920 and 1080, stored as width and height.
			var parsedResolution = resStr.Split(new[] { " x " }, System.StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
			GameSettings.ScreenWidth = parsedResolution[0];
			GameSettings.ScreenHeight = parsedResolution[1];
		}
	}
}
