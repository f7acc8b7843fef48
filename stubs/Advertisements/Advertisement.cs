// Stand-in for Unity Ads' UnityEngine.Advertisements.Advertisement: every placement is ready, and an ad
// shows nothing (it says so in the log) and reports itself finished at once.
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		private static readonly List<string> Shown = new List<string>();

		// Host/test read-out: the placements shown in this run, in order.
		public static IReadOnlyList<string> ShownPlacements
		{
			get { return Shown; }
		}

		public static void Initialize(string gameId)
		{
		}

		public static bool IsReady(string placementId)
		{
			return true;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Shown.Add(placementId);
			Debug.Log("Ad shown: " + placementId);
			if (showOptions != null && showOptions.resultCallback != null)
			{
				showOptions.resultCallback(ShowResult.Finished);
			}
		}
	}
}
