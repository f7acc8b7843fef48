/*
 * Routes shop purchases either to a store billing adapter for real money or to the server for
 * in-game currency, and reports a per-purchase result through callbacks. The adapter is created in
 * Awake. In the editor, or when the platform reports no IAP support, it is the fake adapter;
 * otherwise it is the Unity one. A successful store purchase runs this chain: analytics logging,
 * signature check, server registration, the caller's callback, and then a persisted entry in
 * BillingLogger. BillingLogger keeps started and consumed purchases in two dictionaries, saved as
 * encrypted XML in Storage. Restoring products waits until both the adapter and LiveController are
 * ready.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;
using UniversalLib;
using System.Linq;
using ZentaRia.Utility;
using Object = UnityEngine.Object;

public class BillingController : MonoBehaviour
{
    #region Settings

    public const string Key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    #endregion

    #region Purchase results

    /// <summary>
    /// Outcome handed to Purchase callers. Real-money purchases end as Success or StoreReject, and
    /// currency purchases end as Success or NotEnoughCurrency.
    /// </summary>
    public enum PurchaseResult
    {
        Success,
        NotEnoughCurrency,
        StoreReject
    }
    #endregion

    #region member to access the instance

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, but only by the component that currently holds it.
    /// </summary>
    public static BillingController Instance { get; private set;}
    #endregion

    #region Properties

    /// <summary>
    /// False until an adapter exists and reports itself initialized. The fake adapter becomes
    /// initialized synchronously inside its Init.
    /// </summary>
    public bool IsInitialized { get { return _billingAdapter != null && _billingAdapter.IsInitialized; } }

    /// <summary>
    /// Null until Awake has created an adapter, so callers here check for null before using Any.
    /// </summary>
    public IEnumerable<ProductType> RestoredProducts
    {
        get { return _billingAdapter == null ? null : _billingAdapter.RestoredProducts; }
    }

    /// <summary>
    /// True if any of three sources says the ads purchase is owned: the store's restored products,
    /// a logged complete purchase in BillingLogger, or the HasDisabledAds flag in game progress.
    /// The logger field is never null because it is created with the instance.
    /// </summary>
    public bool IsRemoveAdsComplete
    {
        get
        {
            return (RestoredProducts != null && RestoredProducts.Any(x => x == ProductType.RemoveAdsAndCrosspromo))
                       || _billingLogger.HasCompletePurchasesRemoveAds
                       || (InGameData.Instance != null && InGameData.Instance.Progress != null &&
                           InGameData.Instance.Progress.HasDisabledAds);
        }
    }

    #endregion

    #region init

    /// <summary>
    /// A second call does nothing while an instance exists. On an active parent, Unity runs Awake
    /// during AddComponent, so Instance is already set when this returns.
    /// </summary>
    public static void Init(GameObject parent)
    {
        if (Instance != null) 
            return;
        
        parent.AddComponent<BillingController>();
    }

    private void Awake()
    {
        // Assigned before adapter init so that anything invoked during init can already reach
        // Instance.
        Instance = this;
        TryInitPlatformBillingController();
        // The load result is ignored. A missing or unreadable log just leaves both dictionaries
        // empty.
        _billingLogger.Load(null);
        LiveController.OnLiveControllerInited += OnLiveControllerInited;
    }

    private void OnLiveControllerInited()
    {
        // Unsubscribes itself so that the restore runs at most once per event subscription.
        LiveController.OnLiveControllerInited -= OnLiveControllerInited;
        _isLiveControllerInited = true;
        RestorePurchases();
    }

    /// <summary>
    /// Silently does nothing unless the adapter is initialized, LiveController has fired its init
    /// event, and game progress exists.
    /// </summary>
    private void RestorePurchases()
    {
        if (!IsInitialized || !_isLiveControllerInited) 
            return;

        if (InGameData.Instance == null || InGameData.Instance.Progress == null) 
            return;

        InGameData.Instance.Progress.RestoreProducts(null);
    }

    /// <summary>
    /// If already initialized, it reports true at once and keeps the current adapter. Otherwise
    /// every call builds a fresh adapter and replaces the field before initializing it.
    /// </summary>
    public void TryInitPlatformBillingController(Action<bool> callback = null)
    {
        if (IsInitialized)
        {
            callback.SafeInvoke(true);
            return;
        }

        if (Application.isEditor || !BuildSettings.PlatformInfo.IAPSupported)
        {
            _billingAdapter = new FakeBillingAdapter();
        }
        else
        {
            _billingAdapter = new UnityBillingAdapter();
        }

        _billingAdapter.Init(callback);
    }
    
    private void OnDestroy()
    {
        // Stops a second, duplicate component from clearing the instance that is still registered.
        if (Instance != this)
            return;

        Instance = null;
    }

    #endregion

    #region billing logics

    /// <summary>
    /// Reports ownership without contacting the store. It returns true if progress already lists
    /// the purchase, or if the purchase maps to a store product that is among the restored
    /// products. Purchases missing from the map are checked against progress only.
    /// </summary>
    public bool HasNonValidatedProduct(IngameCurrencyPurchase purchase)
    {
        if (InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems.PurchasedItems.Contains(purchase))
            return
                true;

        if (IngamePurchaseToProductTypeMap.Map.ContainsKey(purchase))
        {
            var productType = IngamePurchaseToProductTypeMap.Map[purchase];
            if (RestoredProducts != null && RestoredProducts.Any(x => x == productType))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Real-money prices always pass, because the store decides. Gold and silver are compared with
    /// the player's balances and stars with PlayerProgressUtils.StarsCount. An equal balance
    /// passes: for example, a price of 100 gold with exactly 100 gold gives true. Any other
    /// currency type gives false.
    /// </summary>
    public bool IsEnoughMoney(IngameCurrencyPurchase purchase)
    {
        Price price = IngamePrices.Current.Prices[purchase];

        if (price.Type == ConsumableType.RealMoney)
            return true;
        
        if (price.Type == ConsumableType.Gold)
            return price.Value <= InGameData.Instance.Progress.PlayerProgress.GoldAmount;
        
        if (price.Type == ConsumableType.Silver)
            return price.Value <= InGameData.Instance.Progress.PlayerProgress.SilverAmount;

        if (price.Type == ConsumableType.Stars)
            return price.Value <= PlayerProgressUtils.StarsCount;

        return false;
    }

    public void Purchase(IngameCurrencyPurchase purchase, Action<PurchaseResult> callback = null)
    {
        bool hasProduct = IngamePrices.Current.Products.ContainsKey(purchase);
        // Only purchases missing from Products take this shortcut. An owned one reports Success
        // without charging, while purchases listed in Products always go on to be charged again.
        if (!hasProduct && HasNonValidatedProduct(purchase))
        {
            callback.SafeInvoke(PurchaseResult.Success);
            return;
        }

        if (IngamePrices.Current.Prices[purchase].Type == ConsumableType.RealMoney)
        {
            // Complete becomes Success. Cancelled, Failed and Invalid all become StoreReject.
            PurchaseForRealMoney(purchase,
                                 res => callback.SafeInvoke(res == PurchaseResultBase.PurchaseResultType.Complete
                                                                ? PurchaseResult.Success
                                                                : PurchaseResult.StoreReject));
        }
        else
        {
            // Runs synchronously. Any server refusal is reported as NotEnoughCurrency, whatever
            // the reason.
            callback.SafeInvoke(PurchaseForInGameCurrency(purchase) ? PurchaseResult.Success : PurchaseResult.NotEnoughCurrency);
        }
    }

    /// <summary>
    /// The purchase must have an entry in IngamePurchaseToProductTypeMap, because the indexer is
    /// used directly.
    /// </summary>
    private void PurchaseForRealMoney(IngameCurrencyPurchase purchase, Action<PurchaseResultBase.PurchaseResultType> callback)
    {
        var productType = IngamePurchaseToProductTypeMap.Map[purchase];
        if (Application.isEditor)
        {
            // In the editor it registers with the server using a fresh GUID as order id and no
            // receipt or signature, then reports Complete without touching the adapter.
            ServerController.Instance.RegisterRealPurchase(productType, purchase, Guid.NewGuid().ToString(), null, null);
            callback.SafeInvoke(PurchaseResultBase.PurchaseResultType.Complete);
        }
        else
        {
            ForcedPurchase(productType, purchase, res =>
            {
                // A null result from ForcedPurchase means the adapter could not be initialized,
                // and it is reported as Failed.
                if (res == null)
                {
                    callback.SafeInvoke(PurchaseResultBase.PurchaseResultType.Failed);
                    return;
                }

                if (res.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete)
                {
                    callback.SafeInvoke(res.PurchaseResult);
                    return;
                }

                var purchasedItems = InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems.PurchasedItems;
                // The Contains check keeps the purchased-items list free of duplicate entries.
                if (!purchasedItems.Contains(IngameCurrencyPurchase.RemoveAds))
                    purchasedItems.Add(IngameCurrencyPurchase.RemoveAds);
                callback.SafeInvoke(PurchaseResultBase.PurchaseResultType.Complete);
            });
        }
    }

    /// <summary>
    /// The server call performs the deduction. Analytics are logged only after success and never
    /// for star prices. Any non-gold price that reaches this point is logged as a silver purchase.
    /// </summary>
    private bool PurchaseForInGameCurrency(IngameCurrencyPurchase type)
    {
        var isPurchased = ServerController.Instance.PurchaseForInGameCurrency(type);
        var price = IngamePrices.Current.Prices[type];
        if (isPurchased && price.Type != ConsumableType.Stars)
        {
            string lastOpenedLevelName = GameProgress.GetLastOpenedLevelName();
            var eventType = price.Type == ConsumableType.Gold ? "Purchase for gold" : "Purchase for silver";
            Analytics.LogEvent(eventType, type.ToString("G"), lastOpenedLevelName, price.Value);
        }
        
        return isPurchased;
    }

    /// <summary>
    /// Initializes the adapter first and reports null if that fails. After a store result arrives,
    /// the order is: log analytics, stop on any non-complete result, verify the receipt signature,
    /// register with the server, notify the caller, then record and save in BillingLogger. The
    /// caller is notified before Save runs, so an exception thrown by Save comes after the
    /// callback.
    /// </summary>
    private void ForcedPurchase(ProductType productType,
                                IngameCurrencyPurchase purchase,
                                Action<PurchaseResultBase> callback)
    {
        TryInitPlatformBillingController(initialized =>
        {
            if (!initialized)
            {
                callback.SafeInvoke(null);
                return;
            }

            _billingAdapter.PurchaseProduct(productType,
                                            res =>
                                            {
                                                if (res == null)
                                                {
                                                    callback.SafeInvoke(res);
                                                    return;
                                                }

                                                LogRealPurchase(productType, res.PurchaseResult,
                                                                BillingAction.Purchase, res);
                                                if (res.PurchaseResult != PurchaseResultBase.PurchaseResultType.Complete)
                                                {
                                                    callback.SafeInvoke(res);
                                                    return;
                                                }
                                                // A complete result whose JSON and signature fail
                                                // verification is never registered with the server.
                                                // The caller gets a Failed result instead.
                                                if (CryptUtils.IsValidPurchase(res.OriginalJSON, res.Signature))
                                                {
                                                    LogRealPurchase(productType, res.PurchaseResult,
                                                                    BillingAction.Consume, res);
                                                    ServerController.Instance.RegisterRealPurchase(productType, purchase,
                                                                        res.OrderId, res.OriginalJSON, res.Signature);
                                                    callback.SafeInvoke(res);
                                                    _billingLogger.AddStartedPurchase(res);
                                                    _billingLogger.Save(null);
                                                }
                                                else
                                                {
                                                    // The global qualifier is needed because the nested
                                                    // PurchaseResult enum hides the top-level
                                                    // PurchaseResult class inside this type.
                                                    callback.SafeInvoke(global::PurchaseResult.GetFailed(productType));
                                                }
                                            });
        });
    }



    private enum BillingAction
    {
        Purchase,
        Consume
    }

    /// <summary>
    /// Logs nothing unless Analytics has an instance, the result is Complete, and the action is
    /// Purchase. The Consume call made in ForcedPurchase therefore produces no event. For results
    /// that are not of the PurchaseResult type, orderId stays null and nested stays true.
    /// </summary>
    private void LogRealPurchase(ProductType productType, PurchaseResultBase.PurchaseResultType result, BillingAction action, PurchaseResultBase purchaseResult)
    {
        if (Analytics.Instance == null) return;
        if (result != PurchaseResultBase.PurchaseResultType.Complete)
        {
            return;
        }
        string orderId = null;
        var nested = true;
        var pResult = purchaseResult as global::PurchaseResult;
        if (pResult != null)
        {
            orderId = pResult.OrderId;
            switch (pResult.PurchaseResult)
            {
                case PurchaseResultBase.PurchaseResultType.Complete:
                      nested = true;
                    break;
                default:
                    nested = false;
                    break;
            }
        }

        if (nested && result == PurchaseResultBase.PurchaseResultType.Complete && action == BillingAction.Purchase)
        {
            string lastOpenedLevelName = GameProgress.GetLastOpenedLevelName();
            float price;
            string currencyCode;
            _billingAdapter.GetPrice(productType, out price, out currencyCode);
            var sku = _billingAdapter.GetProductId(productType);
            // Converts the price to whole hundredths for the event value. For example, 0.99f times
            // 100 is slightly under 99 and RoundToInt gives 99, and 4.99 gives 499.
            var iprice = Mathf.RoundToInt(price * 100f);
            Analytics.LogItem(orderId, productType.ToString(), sku, "Purchase", price, 1, currencyCode);
            Analytics.LogEvent("Billing", productType.ToString("G"), lastOpenedLevelName, iprice);
        }
    }

    /// <summary>
    /// Serializable record of a store product, its in-game purchase, the receipt JSON, the order id
    /// and the signature.
    /// </summary>
    [Serializable]
    private struct UnregisteredPurchase
    {
        public ProductType ProductType;
        public IngameCurrencyPurchase IngameCurrencyPurchase;
        public string Json;
        public string OrderId;
        public string Signature;

        public UnregisteredPurchase(ProductType productType, IngameCurrencyPurchase purchase, string json, string orderId, string signature)
        {
            ProductType = productType;
            Json = json;
            OrderId = orderId;
            Signature = signature;
            IngameCurrencyPurchase = purchase;
        }
    }

    /// <summary>
    /// Delegates to the adapter. Awake always assigns one, so the adapter exists once Awake has
    /// run.
    /// </summary>
    public string GetProductPriceForCurrentReginon(ProductType productType)
    {
        string price = _billingAdapter.GetProductPriceForCurrentReginon(productType);
        return price;
    }

    /// <summary>
    /// Returns null when the purchase has no mapped store product.
    /// </summary>
    public string GetProductPriceForCurrentReginon(IngameCurrencyPurchase productType)
    {
        Debug.Log("Getting priduct price for current region, 1st step");
        string price = null;
        ProductType innerProduct;
        if (IngamePurchaseToProductTypeMap.Map.TryGetValue(productType, out innerProduct))
        {
            price = GetProductPriceForCurrentReginon(innerProduct);
        }
        return price;
    }

    #endregion

    /// <summary>
    /// Ignores the initialized flag and checks the adapter directly. It reports false when no
    /// initialized adapter exists, and otherwise passes on the adapter's own restore result.
    /// </summary>
    public void RestoreProducts(Action<bool> result)
    {
        TryInitPlatformBillingController(initialized =>
        {
            if (_billingAdapter == null || !_billingAdapter.IsInitialized)
            {
                result.SafeInvoke(false);
                return;
            }

            _billingAdapter.RestoreProducts(res => result.SafeInvoke(res));
        });
    }

    private const string UnregisteredPurchasesKey = "UnregisteredPurchase";
    /// <summary>
    /// Replaced by every TryInitPlatformBillingController call that finds the current adapter
    /// uninitialized.
    /// </summary>
    private IBillingAdapter _billingAdapter;
    private readonly BillingLogger _billingLogger = new BillingLogger();
    private bool _isLiveControllerInited;
}

/// <summary>
/// Keeps local records of store purchases between sessions. PurchaseResult instances are keyed by
/// hash code in two dictionaries, written as XML under a root named after EncryptionKey, encrypted,
/// and stored in Storage.
/// </summary>
public class BillingLogger
{
    #region Settings

    private const string StorageKey = "FatalFightBillingData";
    /// <summary>
    /// Used both as the key passed to AesEncryptor and as the XML root element name.
    /// </summary>
    private const string EncryptionKey = "BillingData";

    #endregion

    #region Properties

    /// <summary>
    /// Read by Load only when Storage holds no entry under StorageKey. Save writes to Storage,
    /// never to this file.
    /// </summary>
    public string BillingDataFile
    {
        get { return Path.Combine(Application.persistentDataPath, "BL.dat"); }
    }

    /// <summary>
    /// Scans the started purchases, not the consumed ones. Entries loaded from disk have no saved
    /// result, so they keep the enum's first value, Complete, and still count here.
    /// </summary>
    public bool HasCompletePurchasesRemoveAds
    {
        get
        {
            return _startedPurchases.Values.Any(x => x.ProductType == ProductType.RemoveAdsAndCrosspromo && x.PurchaseResult == PurchaseResultBase.PurchaseResultType.Complete);
        }
    }

    /// <summary>
    /// Looks only at consumed entries, which come from the "Consumed" list on load or from
    /// AddCompletePurchase.
    /// </summary>
    public bool HasCompletePurchases
    {
        get {return _completePurchases.Any();}
    }

    #endregion

    #region Member fields

    /// <summary>
    /// Keys are GetHashCode of the stored result, which PurchaseResult takes from OrderId, so a
    /// second result with the same order id replaces the first.
    /// </summary>
    private readonly Dictionary<int, PurchaseResultBase> _startedPurchases = new Dictionary<int, PurchaseResultBase>();
    private readonly Dictionary<int, PurchaseResultBase> _completePurchases = new Dictionary<int, PurchaseResultBase>();

    #endregion

    #region Public methods

    public void Load(Action<bool> result)
    {
        // Cleared before reading, so any failure below leaves both collections empty.
        _startedPurchases.Clear();
        _completePurchases.Clear();

        try
        {
            var document = new XmlDocument();
            // Disables resolution of external resources while the decrypted text is parsed.
            document.XmlResolver = null;
            string data;

            if (!Storage.HasKey(StorageKey))
            {
                if (!File.Exists(BillingDataFile))
                {
                    result.SafeInvoke(false);
                    return;
                }
                byte[] bytes;
                using (var f = File.Open(BillingDataFile, FileMode.Open))
                {
                    // The whole file is read as one byte array and decoded as UTF-8 before
                    // decryption.
                    var readSize = (int) f.Length;
                    bytes = new byte[readSize];
                    f.Read(bytes, 0, readSize);
                }
                data = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
            else
            {
                data = Storage.GetString(StorageKey);                
            }

            string decrypted = AesEncryptor.Decrypt(data, EncryptionKey);
            document.LoadXml(decrypted);

            for (int i = 0; i < document.ChildNodes.Count; i++)
            {
                XmlNode node = document.ChildNodes[i];
                // The document's children include the XML declaration written by Save, which this
                // name check skips.
                if (node.Name != EncryptionKey) continue;

                for (int j = 0; j < node.ChildNodes.Count; j++)
                {
                    XmlNode listNode = node.ChildNodes[j];

                    for (int k = 0; k < listNode.ChildNodes.Count; k++)
                    {
                        var purchase = new PurchaseResult();

                        // Entries that fail to deserialize are skipped. List nodes named anything
                        // other than Purchased or Consumed are read but never stored.
                        if (!purchase.Deserialize(listNode.ChildNodes[k]))
                            continue;

                        switch (listNode.Name)
                        {
                            case "Purchased":
                                _startedPurchases[purchase.GetHashCode()] = purchase;
                                break;
                            case "Consumed":
                                _completePurchases[purchase.GetHashCode()] = purchase;
                                break;
                        }
                    }
                }

                result.SafeInvoke(true);
	        }
        }
        catch (Exception ex)
        {
            // Any failure, such as bad decryption, invalid XML or an IO error, is logged and
            // reported as false.
            Debug.LogError("error in BillingLogger.Load\n" + ex);
            result.SafeInvoke(false);
        }
    }

    /// <summary>
    /// Writes a root holding a Purchased list of started entries and a Consumed list of completed
    /// ones, skipping entries that serialize to null. The indented XML is encrypted, stored, and
    /// flushed with Storage.Save. On error it reports false and then rethrows, so callers also see
    /// the exception.
    /// </summary>
    public void Save(Action<bool> result)
    {
        try
        {
            var document = new XmlDocument();
            var root = document.CreateElement(EncryptionKey);
            document.AppendChild(root);

            var startedPurchases = document.CreateElement("Purchased");
            root.AppendChild(startedPurchases);

            foreach (var purchase in _startedPurchases.Values)
            {
                XmlNode serializedNode = purchase.Serialize(document);

                if (serializedNode == null)
                    continue;

                startedPurchases.AppendChild(serializedNode);
            }

            var completePurchases = document.CreateElement("Consumed");
            root.AppendChild(completePurchases);

            foreach (var purchase in _completePurchases.Values)
            {
                XmlNode serializedNode = purchase.Serialize(document);

                if (serializedNode == null)
                    continue;

                completePurchases.AppendChild(serializedNode);
            }

            var strBuilder = new StringBuilder();
            var settings = new XmlWriterSettings
                {
                    Indent = true,
                    IndentChars = "    ",
                    NewLineChars = "\r\n",
                    NewLineHandling = NewLineHandling.Replace
                };
            using (var writer = XmlWriter.Create(strBuilder, settings))
            {
                document.Save(writer);
            }

            string data = strBuilder.ToString();
            data = AesEncryptor.Encrypt(data, EncryptionKey);
            Storage.SetString(StorageKey, data);
            Storage.Save();  
            result.SafeInvoke(true);
        }
        catch (Exception)
        {
            result.SafeInvoke(false);
            throw;
        }
    }
    
    /// <summary>
    /// Stores a clone, so later changes to the caller's object do not reach the log. Nothing is
    /// persisted until Save is called.
    /// </summary>
    public void AddStartedPurchase(PurchaseResultBase purchaseResult)
    {
        var clone = purchaseResult.Clone();
        _startedPurchases[clone.GetHashCode()] = clone;
    }

    public void AddCompletePurchase(PurchaseResultBase purchaseResult)
    {
        var clone = purchaseResult.Clone();
        _completePurchases[clone.GetHashCode()] = clone;
    }

    #endregion
}
