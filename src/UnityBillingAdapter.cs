/*
 * Connects the game's billing layer to Unity IAP. Init registers a fixed list of product IDs with
 * store-specific aliases and starts asynchronous initialization. The store then answers through
 * OnInitialized, which runs a restore before reporting success, or through OnInitializeFailed.
 * PurchaseProduct keeps a single pending callback that ProcessPurchase or OnPurchaseFailed later
 * answers. Price queries read product metadata and need initialization first, because the store
 * controller and extension provider are static fields set only in OnInitialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using IAppleExtensions = UnityEngine.Purchasing.IAppleExtensions;
using ProductType = UniversalLib.ProductType;

public class UnityBillingAdapter : BillingAdapterBase, IStoreListener
{
    // Purchasing
    private List<ProductType> _restoredProducts;

    // Store Extensions
    private static IStoreController _storeController;
    /// <summary>
    /// Static, so every adapter instance shares one store connection; IsInitialized requires both
    /// this and the controller to be set.
    /// </summary>
    private static IExtensionProvider _storeExtensionProvider;

    // =========================================================================
    private Action<bool> _initCallback;
    /// <summary>
    /// Only one purchase can be pending: a second PurchaseProduct that reaches InitiatePurchase
    /// replaces the earlier callback.
    /// </summary>
    private Action<PurchaseResultBase> _purchaseResultCallback;
    private bool _isInitializing;
    // =========================================================================
    public override List<ProductType> RestoredProducts
    {
        // Null until Init first runs; ProcessPurchase appends to it for products whose definition
        // is not Consumable.
        get { return _restoredProducts; }
    }

    public override bool IsInitialized
    {
        get { return _storeController != null && _storeExtensionProvider != null; }
    }

	// =========================================================================
	public override void Init(Action<bool> callback)
	{
        // Once initialized, or while an initialization is in progress, the caller gets true at
        // once and its callback is not stored for the store's later answer.
        if (IsInitialized || _isInitializing)
        {
            callback.SafeInvoke(true);
            return;
        }

        _isInitializing = true;
        // Answered later by OnInitialized, after the restore step, or by OnInitializeFailed with
        // false.
        _initCallback = callback;
        _restoredProducts = new List<ProductType>();

        // Configure builder
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add products
        string[] productIds = {
            "fatal_fight.gold_pack1",
            "fatal_fight.gold_pack2",
            "fatal_fight.gold_pack3",
            "fatal_fight.gold_pack4",
            "fatal_fight.gold_pack5",
            "fatal_fight.silver_pack1",
            "fatal_fight.silver_pack2",
            "fatal_fight.silver_pack3",
            "fatal_fight.silver_pack4",
            "fatal_fight.silver_pack5",
            "fatal_fight.remove_ads",
            "fatal_fight.skill_slot_4",
            "fatal_fight.skill_slot_5",
            "fatal_fight.skill_frost_ray",
            "fatal_fight.skill_heavenly_sword",
            "fatal_fight.skill_internal_reserves",
            "fatal_fight.skill_ki_strikes",
            "fatal_fight.skill_lesser_deflection",
            "fatal_fight.skill_ranged_mastery",
            "fatal_fight.skill_weakness",
            "fatal_fight.skill_weapon_mastery",
            "fatal_fight.skill_wings_of_the_phoenix",
            "fatal_fight.skill_winter_chill",
            "fatal_fight.skill_tornado",
            "fatal_fight.skill_earth_quake",
            "fatal_fight.starter_pack",
            "fatal_fight.student_pack",
            "fatal_fight.ninja_pack",
            "fatal_fight.master_pack",
            "fatal_fight.grandmaster_pack",
    };

	    // Every ID is registered as Consumable, with "android." prefixed for Google Play and used
	    // unchanged for the Apple App Store; for example "x" maps to "android.x" on Google Play.
	    foreach (var productId in productIds)
	    {
            builder.AddProduct(productId, UnityEngine.Purchasing.ProductType.Consumable, 
                new IDs 
                { 
                    { "android." + productId, GooglePlay.Name },
                    { productId, AppleAppStore.Name }
                });
	    }

        // Initialize purchasing
        UnityPurchasing.Initialize(this, builder);
    }

    // =========================================================================
    public override void PurchaseProduct(ProductType productType, Action<PurchaseResultBase> callback)
	{
        // A null or empty ID fails the purchase in the check below, just as calling before
        // initialization does.
        var productId = GetProductId(productType);

	    Debug.Log("Trying to buy a product with ID:" + productId);

        // If Purchasing has not been initialized ...
        if (!IsInitialized || string.IsNullOrEmpty(productId))
        {
            // Failures found here are reported synchronously, before this method returns.
            callback.SafeInvoke(PurchaseResult.GetFailed(productType));
            return;
        }

        // Otherwise ...
        try
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            var product = _storeController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                // The callback is stored only when a purchase is really started; in every failure
                // branch it is answered directly instead.
                _purchaseResultCallback = callback;

                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                _storeController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                callback.SafeInvoke(PurchaseResult.GetFailed(productType));
            }
        }
        // Otherwise ...
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            callback.SafeInvoke(PurchaseResult.GetFailed(productType));
        }
    }

    public override string GetProductPriceForCurrentReginon(ProductType productType)
    {
        Debug.Log("Getting price for current region");

        // Returns the text "unavailable" before initialization and "not found" when the store has
        // no product with that ID.
        if (!IsInitialized)
            return "unavailable";

        var product = GetProduct(productType);

        if (product == null)
        {
            Debug.Log("Product is null");
            return "not found";
        }

        // For example, "149 RUB" becomes "149 [RUB]", "$0.99" becomes "[$]$0.99", and any other
        // currency gets its ISO code appended after a space.
        switch (product.metadata.isoCurrencyCode)
        {
            case "RUB":
                return product.metadata.localizedPriceString.Replace("RUB", System.String.Empty) + "[RUB]";
            case "USD":
                return "[$]" + product.metadata.localizedPriceString;
            default:
                return product.metadata.localizedPriceString + " " + product.metadata.isoCurrencyCode;
        }
    }

    // =========================================================================
    /// <summary>
    /// Initiates a Restore Purchases request by calling Apple's restoreTransactions 
    /// function. This will prompt the user to log in via their store account, and 
    /// proceed to return all previous purchases via the ProcessPurchase callback. 
    /// </summary>
    public override void RestoreProducts(Action<bool> callback)
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized)
        {
            // ... report the situation and stop restoring. Consider either waiting for 
            // initialization or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            callback.SafeInvoke(false);
            return;
        }

        // Only Apple platforms run a store restore; elsewhere the callback gets true at once.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            // Otherwise ...
            Debug.Log("RestorePurchases started ...");
            Coroutine callbackCoroutine = null;
            // Restore from AppStore
            IAppleExtensions extension = _storeExtensionProvider.GetExtension<IAppleExtensions>();
            // A false result is passed straight on. On success, any earlier delay still pending
            // from this same request is stopped and a new 0.5 s delay reports true.
            extension.RestoreTransactions((result) => {
                // The first Boolean indicates the operation started successfully.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                if (result == false)
                {
                    callback.SafeInvoke(result);
                }
                else
                {
                    if (callbackCoroutine != null)
                    {
                        BillingController.Instance.StopCoroutine(callbackCoroutine);
                    }
                    callbackCoroutine = BillingController.Instance.StartCoroutine(RestoreCoroutine(callback));
                }
            });
        }
        else
        {
            callback.SafeInvoke(true);
        }
    }

    /// <summary>
    /// Waits half a second of scaled time on BillingController's coroutine runner before reporting
    /// true.
    /// </summary>
    private IEnumerator RestoreCoroutine(Action<bool> callback)
    {
        yield return new WaitForSeconds(0.5f);
        callback.SafeInvoke(true);
    }
	// =========================================================================

    private Product GetProduct(ProductType type)
    {
        // Dereferences _storeController, so callers must check IsInitialized first, as both
        // callers here do.
        var productId = GetProductId(type);
        return _storeController.products.WithID(productId);
    }

    public override void GetPrice(ProductType productType, out float price, out string currencyCode)
    {
        // Before initialization the outputs are 0 and null; a missing product gives 0 and an empty
        // code, so callers can tell the two cases apart.
        if (!IsInitialized)
        {
            price = 0;
            currencyCode = null;
            return;
        }

        var product = GetProduct(productType);

        if (product == null)
        {
            Debug.LogError("UnityBillingAdapter.GetPrice(): product == null");
            price = 0;
            currencyCode = String.Empty;
        }
        else
        {
            // The store's decimal localized price is narrowed to float here.
            price = (float) product.metadata.localizedPrice;
            currencyCode = product.metadata.isoCurrencyCode;
        }
    }

    // =========================================================================
    #region IStoreListener

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // The init callback receives false; OnInitialized is not reached in this case.
        Debug.LogWarning("UnityBillingAdapter.OnInitializeFailed(" + error + ")");
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        GameObjectUtility.SafeInvokeAndClear(ref _initCallback, false);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs eventArgs)
    {
        Debug.Log("UnityBillingAdapter.ProcessPurchase(" + eventArgs.purchasedProduct.definition.storeSpecificId + ")");

        // The result is built from the general product ID, not the store-specific one logged
        // above.
        var productType = GetProductType(eventArgs.purchasedProduct.definition.id);

        string receipt = null;
        string signature = null;
        if (eventArgs.purchasedProduct.hasReceipt)
        {
            // The receipt's Payload is parsed as JSON again, and its "json" and "signature" fields
            // become the result's receipt and signature; without a receipt both stay null.
            var googlePlayReceipt = (string)MiniJsonExtensions.HashtableFromJson(eventArgs.purchasedProduct.receipt)["Payload"];
            var data = MiniJsonExtensions.HashtableFromJson(googlePlayReceipt);
            receipt = (string) data["json"];
            signature = (string) data["signature"];
        }

        var transactionId = eventArgs.purchasedProduct.transactionID;
        // A missing transaction ID is replaced with a new GUID, so every completed result carries
        // a non-empty ID.
        if (String.IsNullOrEmpty(transactionId))
        {
            transactionId = Guid.NewGuid().ToString();
        }

        var result = new PurchaseResult(PurchaseResultBase.PurchaseResultType.Complete, productType, 
            transactionId, signature, receipt, true);

        if (eventArgs.purchasedProduct.definition.type != UnityEngine.Purchasing.ProductType.Consumable)
            RestoredProducts.Add(productType);

        // The pending purchase callback receives the completed result.
        GameObjectUtility.SafeInvokeAndClear<PurchaseResultBase>(ref _purchaseResultCallback, result);
        // To tell Unity IAP (on device stores) that you are done with this purchase, indicate that you are finished processing the purchase either by returning Complete (preferred) then Unity IAP will instantly remove the transaction from future ProcessPurchase calls. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.LogError("UnityBillingAdapter.OnPurchaseFailed(" + product + ", " + reason + ")");
        var productType = GetProductType(product.definition.id);

        // With no pending purchase there is nobody to notify, so the failure is only logged.
        if (_purchaseResultCallback == null)
            return;

        // Only user cancellation maps to Cancelled; every other reason is reported as Failed.
        var resultType = reason == PurchaseFailureReason.UserCancelled
            ? PurchaseResultBase.PurchaseResultType.Cancelled
            : PurchaseResultBase.PurchaseResultType.Failed;
        // Failed and cancelled results carry no transaction ID, signature or receipt.
        var result = new PurchaseResult(resultType, productType, null, null, null, true);

        GameObjectUtility.SafeInvokeAndClear<PurchaseResultBase>(ref _purchaseResultCallback, result);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("UnityBillingAdapter.OnInitialized()");
        // Setting both fields makes IsInitialized true from here on.
        _storeController = controller;
        _storeExtensionProvider = extensions;

        // Update non consumable purchases
        RestoreProducts(res =>
        {
            GameObjectUtility.SafeInvokeAndClear(ref _initCallback, true);
        });
    }
    #endregion
}
