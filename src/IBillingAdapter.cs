/*
 * In-app purchase adapter: Init and RestoreProducts report success through a bool callback,
 * PurchaseProduct reports a PurchaseResultBase, and the price, product id and ProductType lookups
 * translate between game products and store data.
 */
using System;
using System.Collections.Generic;
using UniversalLib;

public interface IBillingAdapter {
    List<ProductType> RestoredProducts { get; }
    bool IsInitialized { get; }

    void Init(Action<bool> callback);

    void PurchaseProduct(ProductType productType, Action<PurchaseResultBase> callback);

    string GetProductPriceForCurrentReginon(ProductType productType);

    void RestoreProducts(Action<bool> callback);

    void GetPrice(ProductType productType, out float price, out string currencyCode);

    string GetProductId(ProductType productType);
    
    ProductType GetProductType(string productType);
}
