/*
 * Billing adapter that never contacts a store, chosen by BillingController in the editor or when
 * the platform lacks IAP support. Init succeeds synchronously with an empty restored-product list,
 * and every purchase completes at once with a random GUID as order id. Restoring always reports
 * success without adding anything. Prices come from a fixed table and are always labeled USD.
 */
using System;
using System.Collections.Generic;
using UniversalLib;

public class FakeBillingAdapter : BillingAdapterBase
{
    /// <summary>
    /// Null until Init runs, then an empty list that nothing in this class fills.
    /// </summary>
    public override List<ProductType> RestoredProducts { get { return _restoredProducts; } }
    public override bool IsInitialized { get { return _isInitialized; } }

    /// <summary>
    /// Products without an entry price at 0 through GetProductPrice, the same as Free.
    /// </summary>
    private static readonly Dictionary<ProductType, float> PriceList = new Dictionary
        <ProductType, float>
                                                                           {
                                                                               {ProductType.Free, 0f},
                                                                               {ProductType.AppPay, 2f},
                                                                               {ProductType.RemoveAdsAndCrosspromo, 0.99f},
                                                                               {ProductType.Buy_Box_1, 0.99f},
                                                                               {ProductType.Buy_Box_2, 0.99f},
                                                                               {ProductType.Buy_Box_3, 0.99f},
                                                                               {ProductType.Buy_Box_4, 0.99f},
                                                                               {ProductType.Buy_Box_5, 0.99f},
                                                                               {ProductType.Buy_Box_6, 0.99f},
                                                                               {ProductType.Buy_Box_7, 0.99f},
                                                                               {ProductType.Buy_Box_8, 4.99f},
                                                                               {ProductType.Buy_Gold_1, 9.99f},
                                                                               {ProductType.Buy_Gold_2, 19.99f},
                                                                               {ProductType.Buy_Gold_3, 49.99f},
                                                                               {ProductType.Buy_Gold_4, 0.99f},
                                                                               {ProductType.Dragon_Silver_1, 0.99f},
                                                                               {ProductType.Dragon_Silver_2, 0.99f},
                                                                               {ProductType.Dragon_Silver_3, 0.99f},
                                                                               {ProductType.Dragon_Silver_4, 0.99f},
                                                                               {ProductType.Dragon_Silver_5, 0.99f},
                                                                               {ProductType.Mermaid_Silver_1, 0.99f},
                                                                               {ProductType.Mermaid_Silver_2, 0.99f},
                                                                               {ProductType.Mermaid_Silver_3, 0.99f},
                                                                               {ProductType.Mermaid_Silver_4, 0.99f},
                                                                               {ProductType.Mermaid_Silver_5, 0.99f},
                                                                               {ProductType.Rest_Silver_1, 0.99f},
                                                                               {ProductType.Units_Pack_1, 0.99f},
                                                                               {ProductType.Units_Pack_2, 4.99f},
                                                                               {ProductType.Units_Pack_3, 4.99f},
                                                                               {ProductType.Units_Pack_4, 9.99f},
                                                                               {ProductType.Buy_Emerald, 4.99f},

                                                                               {ProductType.Average_Gold_1, 9.99f},
                                                                               {ProductType.Average_Gold_2, 19.99f},
                                                                               {ProductType.Average_Gold_3, 49.99f},
                                                                               {ProductType.Average_Gold_4, 99.99f},

                                                                               {ProductType.Small_Gold_1, 4.99f},
                                                                               {ProductType.Small_Gold_2, 9.99f},
                                                                               {ProductType.Small_Gold_3, 19.99f},
                                                                               {ProductType.Small_Gold_4, 49.99f},
                                                                               {ProductType.Small_Gold_5, 99.99f},

                                                                               {ProductType.Forever_Pack_1, 55.99f},
                                                                               {ProductType.Forever_Pack_2, 5.99f},
                                                                               {ProductType.Forever_Pack_3, 5.99f},
                                                                               {ProductType.Forever_Pack_4, 5.99f},
                                                                               {ProductType.Forever_Pack_5, 5.99f},
                                                                           };

    private List<ProductType> _restoredProducts;
    private bool _isInitialized;

    /// <summary>
    /// Each call resets the restored list and reports success synchronously, so a caller's
    /// continuation runs before Init returns.
    /// </summary>
    public override void Init(Action<bool> callback)
    {
        _isInitialized = true;
        _restoredProducts = new List<ProductType>();
        callback.SafeInvoke(true);
    }

    /// <summary>
    /// Never fails or cancels. The null signature and receipt JSON go to the constructor's
    /// signature and json parameters, and the constructor also logs the product and order id.
    /// </summary>
    public override void PurchaseProduct(ProductType productType, Action<PurchaseResultBase> callback)
    {
        var result = new PurchaseResult(PurchaseResultBase.PurchaseResultType.Complete, productType, Guid.NewGuid().ToString(), null, null);
        callback.SafeInvoke(result);
    }

    /// <summary>
    /// Formats with two decimals after a literal "[$]" prefix, using the current culture's decimal
    /// separator. For example, Buy_Box_8 gives "[$]4.99" and an unlisted product gives "[$]0.00".
    /// </summary>
    public override string GetProductPriceForCurrentReginon(ProductType productType)
    {
        return string.Format("[$]{0:0.00}", GetProductPrice(productType));
    }

    /// <summary>
    /// Reports true without changing RestoredProducts.
    /// </summary>
    public override void RestoreProducts(Action<bool> callback)
    {
        callback.SafeInvoke(true);
    }

    /// <summary>
    /// Always reports USD. For example, Units_Pack_4 gives 9.99 and USD, which BillingController
    /// turns into 999 hundredths for its event.
    /// </summary>
    public override void GetPrice(ProductType productType, out float price, out string currencyCode)
    {
        price = GetProductPrice(productType);
        currencyCode = "USD";
    }

    /// <summary>
    /// Static, so the price table can be read without an adapter instance.
    /// </summary>
    public static float GetProductPrice(ProductType productType)
    {
        float value;
        return PriceList.TryGetValue(productType, out value) ? value : 0f;
    }
}
