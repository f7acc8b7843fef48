/*
 * Gates video ads behind offer, preloader and purchase checks and a three-minute cooldown, then
 * passes the request to UnityAdController.ShowVideoAd. ShowAd and ResetTime share the static
 * adDateTime: ShowAd reads it for the cooldown and writes it when an ad result other than Failed
 * comes back, and ResetTime clears it. Every path in ShowAd ends by invoking the caller's
 * callback, either at once when no ad is shown or after the ad result arrives.
 */
using System;
using UnityEngine;
using FatalFight.Shop;
using ZentaRia.Utility;
using UnityEngine.Advertisements;
using UniversalLib;

public class AdController : MonoBehaviour
{
	/// <summary>
	/// Time of the last ad that did not fail; MinValue makes the first cooldown check pass, because
	/// the minutes since MinValue are far above 3.
	/// </summary>
	private static DateTime adDateTime = DateTime.MinValue;

	public static bool IsAdsDisabled
	{
		get
		{
			// True if either the billing remove-ads purchase has completed or the in-game shop's
			// purchased items contain the remove-ads package.
			return (BillingController.Instance != null && BillingController.Instance.IsRemoveAdsComplete) ||
					InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems.PurchasedItems.Contains(IngameCurrencyPurchase.PKG_REMOVE_ADS);
		}
	}

	public static void Init()
	{
		Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
	}

	public static void ResetTime()
	{
		adDateTime = DateTime.MinValue;
	}

	public static void ShowAd(bool forceAds = false, Action callback = null)
	{		
		// forceAds does not bypass these checks: an open offer dialog, ads disallowed by the offer
		// controller, or an open preloader always skip the ad.
		if(SpecialOffersDialog.Instance != null || !SpecialOfferController.Instance.IsAdsAllowed || !MainMenuPreloaderController.IsClosed)
		{
			callback.SafeInvoke();
			return;
		}

		var timeDiff = DateTime.Now.Subtract(adDateTime).TotalMinutes; 		
		// Example: last ad at 12:00 and a call at 12:02 gives 2 minutes, so the ad is skipped
		// unless forceAds is true; forceAds also overrides IsAdsDisabled.
		if(timeDiff < 3 || IsAdsDisabled)
		{
			if (!forceAds)
			{
				callback.SafeInvoke();
				return;						
			}
		}
		
		Action<AdShowResult> finish = null;
		finish = result =>
		{
			switch (result)
			{
				// A failed show leaves adDateTime unchanged, so the cooldown does not hold back
				// the next call.
				case AdShowResult.Failed:
					break;
				default:
					adDateTime = DateTime.Now;
					break;
			}
			
			callback.SafeInvoke();
		};

		SpecialOfferController.Instance.IsOnResumeAllowedInSession = false;
		UnityAdController.ShowVideoAd(finish);
	}
}
