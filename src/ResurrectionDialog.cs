/*
 * Offers the player a resurrection. Init must run first: it loads prices, stores the callback, and
 * fails at once if no resurrections remain. The player can watch an ad or pay, or else declines by
 * closing the dialog or letting a circle's timer run out. Each path reports through the callback
 * with true or false. BlockInput stops repeat clicks while an ad or purchase is pending, and
 * pauses the circles' timers meanwhile.
 */
using System;
using System.Collections;
using System.Linq;
using FatalFight.Shop;
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;
using UniversalLib;
using Object = UnityEngine.Object;

/// <summary>
/// Диалог воскрешения
/// </summary>
public class ResurrectionDialog : MonoBehaviour
{
	[SerializeField, UsedImplicitly] private UILabel[] _remainigResurrectionsLabels;
	[SerializeField, UsedImplicitly] private ResurrectionCircle[] _resurrectionCircles;
	[SerializeField, UsedImplicitly] private GameObject _withAdContainer;
	[SerializeField, UsedImplicitly] private GameObject _noAdContainer;

	private int[] _prices;

	private Action<bool> _onResurrected;
	private bool _blockInput;

	private bool BlockInput
	{
		get { return _blockInput; }
		set
		{
			_blockInput = value;
			// Pausing happens at once, while resuming waits one second.
			StartCoroutine(SetPauseTimerDelayed(_blockInput ? 0f : 1f));
		}
	}

    // Use this for initialization
	private void Start()
    {
	    Analytics.LogScreen("Resurrection");
	}

	public void Init(Action<bool> onResurrected)
	{
		_onResurrected = onResurrected;

		// The price list holds the local cost of every ShopItem under this folder whose name
		// contains "Resurrection". It is indexed by the number of paid resurrections so far.
		_prices = Resources.LoadAll<ShopItem>("DesignData/Shops/Resurrection/")
			.Where(item => item.Name.Contains("Resurrection"))
			.Select(item => item.LocalCost)
			.ToArray();

		var profile = Global.Instance.PhoenixResurrectionProfile;
		// Example: with 3 prices, 1 paid and the ad already watched, 3 - 1 - 1 = 1 remains. Only
		// exactly zero ends the dialog.
		int freeRessurections = _prices.Length - Global.Instance.ResurrectionCount -
		                        (Global.Instance.IsAdForResurrectionWatched ? 1 : 0);
		if(freeRessurections == 0)
		{
			FailedResurrect();
			return;
		}

		foreach(var label in _remainigResurrectionsLabels)
		{
			// The localisation key embeds the count, for example "1_resurrections_remaining".
			label.text = Localization.Get(freeRessurections + "_resurrections_remaining");
		}

		foreach(var circle in _resurrectionCircles)
		{
			// The price shown is the next paid one, at index ResurrectionCount.
			circle.Init(profile.Timer, _prices[Global.Instance.ResurrectionCount]);
		}

		// The ad offer appears only until the ad is watched once; after that, the no-ad layout is
		// shown.
		NGUITools.SetActive(_noAdContainer, Global.Instance.IsAdForResurrectionWatched);
		NGUITools.SetActive(_withAdContainer, !Global.Instance.IsAdForResurrectionWatched);
	}

	// Update is called once per frame
	private void Update()
    {
	    foreach(var circle in _resurrectionCircles)
	    {
		    // Any single circle running out counts as declining.
		    if(circle.IsTimeEnded)
		    {
			    CloseClick();
			    break;
		    }
	    }
	}

	[UsedImplicitly]
	public void CloseClick()
	{
		FailedResurrect();
	}

	[UsedImplicitly]
	public void WatchAdClick()
	{
		if(BlockInput) return;

		BlockInput = true;
		SpecialOfferController.Instance.IsOnResumeAllowedInSession = false;
		AdController.ShowAd(true,
			() =>
				{
					Global.Instance.IsAdForResurrectionWatched = true;

					// The pause toggle is skipped in the editor.
					if(!Application.isEditor)
					{
						CombatSceneGuiMap.Instance.OnGuiTogglePause();
					}

					SuccessResurrect(false);
				});
	}

	[UsedImplicitly]
	public void PayClick()
	{
		if(BlockInput) return;

		BlockInput = true;

		// The product name comes from the next paid count; after 0 paid it is "Resurrection1".
		// Enum.Parse throws if no such member exists.
		IngameCurrencyPurchase product = (IngameCurrencyPurchase) Enum.Parse(typeof(IngameCurrencyPurchase),
			"Resurrection" + (Global.Instance.ResurrectionCount + 1));
		BillingController.Instance.Purchase(product, res =>
		{
			if(res == BillingController.PurchaseResult.Success)
			{
				SuccessResurrect(true);
			}
			else if(BuildSettings.PlatformInfo.IAPSupported && res == BillingController.PurchaseResult.NotEnoughCurrency)
			{
				// This runs on Global because ShowShop deactivates this object, and Unity stops
				// coroutines on inactive objects.
				Global.Instance.StartCoroutine(ShowShop());
			}
		});
	}

	private IEnumerator ShowShop()
	{
		NGUITools.SetActive(gameObject, false);

		var shop = CombatSceneGuiMap.Instance.OnGuiShowMainShop();
		if(shop != null)
		{
			shop.StartType = ItemType.HardCurrency;

			// Waits until the shop object is destroyed, which Unity's null check reports.
			while (shop != null)
			{
				yield return null;
			}
		}

		// The dialog itself may have been destroyed while the shop was open.
		if (gameObject != null)
		{
			NGUITools.SetActive(gameObject, true);
		}

		BlockInput = false;
	}

	private void FailedResurrect()
	{
		_onResurrected(false);
	}

	private void SuccessResurrect(bool paid)
	{
		GUIMouseCursor.Hide = true;
		_onResurrected(true);

		// Only paid resurrections advance the count; ad use is tracked by its own flag.
		if(paid)
			Global.Instance.ResurrectionCount++;
	}

	private IEnumerator SetPauseTimerDelayed(float delay)
	{
		// There is no wait for a zero delay. The circles read _blockInput after any wait, so the
		// latest value wins.
		if(!Mathf.Approximately(delay, 0f))
			yield return new WaitForSeconds(delay);

		foreach(var circle in _resurrectionCircles)
		{
			circle.IsPaused = _blockInput;
		}
	}
}
