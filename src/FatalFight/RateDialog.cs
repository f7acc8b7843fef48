/*
 * Shows a rate prompt that logs its screen on start. Both buttons close the dialog, and the
 * rate-now button also calls InGameData.RateGame after hiding it.
 */
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;

namespace FatalFight
{
    public class RateDialog : MonoBehaviour
    {
        void Start()
        {
            Analytics.LogScreen("Rate");
        }

        [UsedImplicitly]
        public void OnRateNow()
        {
	        MainMenuController.Instance.HideDialog(false, null, null);
            InGameData.RateGame();
        }

        [UsedImplicitly]
        public void OnRateLater()
        {
	        MainMenuController.Instance.HideDialog(false, null, null);
        }
    }
}
