/*
 * Shows a remove-ads button only while billing reports the purchase as not done, and hides it
 * after a successful purchase. Start hides the button, polls every WaitSecond seconds until the
 * billing controller exists, then shows the button if needed. The purchase result arrives in the
 * static BuyNoAds, which reaches the button through a static field set in Start, so the last
 * instance to start owns it.
 */
namespace MasterGame
{
    using System.Collections;

    using UnityEngine;

    public class NoAdsButton : MonoBehaviour
    {
        public GameObject Button;
        public MainMenuController mainMenuController;        
        public static string nameButton;
        public static GameObject _button;

        public int WaitSecond = 3;

        private IEnumerator Start()
        {
            _button = Button;
            mainMenuController = FindObjectOfType<MainMenuController>();
            nameButton = Button.name;

            Button.SetActive(false);

            while (BillingController.Instance == null)
            {
                yield return new WaitForSeconds(WaitSecond);
            }

            if (BillingController.Instance.IsRemoveAdsComplete == false)
            {
                Button.SetActive(true);
            }
            yield return null;
        }

        private void Update()
        {
        }

        public void RemoveAdsPurhase()
        {
            BillingController.Instance.Purchase(UniversalLib.IngameCurrencyPurchase.AD_FREE, BuyNoAds);
        }

        /// <summary>
        /// Waits one frame before requesting the purchase; on success the button is hidden, as with
        /// RemoveAdsPurhase.
        /// </summary>
        public static IEnumerator StartBuyNoAdsCoroutine()
        {
            yield return null;
            BillingController.Instance.Purchase(UniversalLib.IngameCurrencyPurchase.AD_FREE, BuyNoAds);
        }

        public static void BuyNoAds(BillingController.PurchaseResult result)
        {
            if (result == BillingController.PurchaseResult.Success)
            {
                _button.SetActive(false);
            }
        }
    }
}
