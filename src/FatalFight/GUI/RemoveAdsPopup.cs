/*
 * Handles popup buttons that close the current dialog; OpenShop then also opens the main shop on
 * the gold tab.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace FatalFight.GUI
{
	class RemoveAdsPopup : MonoBehaviour
	{
		[UsedImplicitly]
		public void OpenShop()
		{
			MainMenuController.Instance.HideDialog(false, null, null);
			MainMenuController.Instance.ShowMainShop(UniversalLib.ItemType.Gold);
		}

		[UsedImplicitly]
		public void Cancel()
		{
			MainMenuController.Instance.HideDialog(false, null, null);
		}
	}
}
