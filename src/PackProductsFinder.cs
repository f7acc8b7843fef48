/*
 * Finds the MainPackShopItem asset under a resources folder whose Name equals the product type's
 * enum name, and returns its contents as Product objects, or null when none matches.
 */
using UnityEngine;
using System.Collections.Generic;
using UniversalLib;

public class PackProductsFinder : MonoBehaviour
{
    public static Product[] GetProductsForPuchase(ProductType type)
    {
        MainPackShopItem[] packItems = Resources.LoadAll<MainPackShopItem>("DesignData/Shops/ItemPacks");
        foreach (MainPackShopItem packItem in packItems)
            if (packItem.Name == type.ToString())
                return GenerateProductsForItem(packItem);
        return null;
    }

    /// <summary>
    /// Creates one Product per consumable entry in list order.
    /// </summary>
    public static Product[] GenerateProductsForItem(MainPackShopItem packItem)
    {
        List<Product> products = new List<Product>();

        foreach (var pack in packItem.ConsumableItems)
        {
            products.Add(new Product(pack.type, pack.amount));
        }
        return products.ToArray();
    }
}
