using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;

namespace FatalFight
{
    /// <summary>
    /// Asks whether the player likes the game: yes leads to the rate dialog, no only closes.
    /// </summary>
    public class DoYouLikeGameDialog : MonoBehaviour
    {
        void Start()
        {
            Analytics.LogScreen("Do you like game");
        }

        [UsedImplicitly]
        public void OnYes()
        {
            // The question is hidden first, so the rate dialog opens over the map.
            MainMenuController.Instance.HideDialog(false, null, gameObject);
            MainMenuController.Instance.ShowRateDialog();
        }

        [UsedImplicitly]
        public void OnNo()
        {
            MainMenuController.Instance.HideDialog(false, null, gameObject);
        }
    }
}
