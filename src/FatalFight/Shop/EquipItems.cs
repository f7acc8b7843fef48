/*
 * Maps purchase enum values to customization shop item assets loaded from Resources, and reads or
 * writes the items the player has equipped in saved progress. GetItem builds its lookup once, on
 * the first call, by parsing each asset's Name as an IngameCurrencyPurchase. The equip helpers
 * store only products per ItemType and turn them back into assets through GetItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FatalFight;
using UniversalLib;
using UnityEngine;

namespace FatalFight.Shop
{
    public class EquipItems : CustomizationShopItems
    {
        private const string ShopItemsFolder = "DesignData/Shops/CustomizeShop";

        private static Dictionary<IngameCurrencyPurchase, CustomizationShopItem> AllItems;

        public static CustomizationShopItem GetItem(IngameCurrencyPurchase purchase)
        {
            // The first call loads every asset in the folder; an asset name that is not an enum
            // value makes Enum.Parse throw, and a repeated name makes Add throw.
            if (AllItems == null)
            {
                AllItems = new Dictionary<IngameCurrencyPurchase, CustomizationShopItem>();

                var objs = Resources.LoadAll<CustomizationShopItem>(ShopItemsFolder + '/');
                foreach (var item in objs)
                    AllItems.Add((IngameCurrencyPurchase)Enum.Parse(typeof(IngameCurrencyPurchase), item.Name), item);
            }
            // A purchase with no matching asset throws KeyNotFoundException.
            return AllItems[purchase];
        }

        private static CustomizationShopItems CustomizationShopItems
        {
            get { return InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems; }
        }

        public static void SetItem(ItemType type, CustomizationShopItem item)
        {
            // A null item clears the slot for that type.
            if (item == null)
            {
                CustomizationShopItems.RemoveItem(type);
                return;
            }
            CustomizationShopItems.SetItem(type, item.Product);
        }

        public static IngameCurrencyPurchase GetCurrentCharacter()
        {
            return CustomizationShopItems.CurrentChatacter;
        }

        public static CustomizationShopItem GetEquippedItem(ItemType type)
        {
            IngameCurrencyPurchase? product = CustomizationShopItems.GetItem(type);
            // An empty slot gives null.
            return product.HasValue ? GetItem(product.Value) : null;
        }

        public static IEnumerable<CustomizationShopItem> EquippedShopItems
        {
            get
            {
                // Uses the keys of the current character's equipped map as item types; the lookup
                // runs lazily on each enumeration.
                return CustomizationShopItems.EquipedCharacterItems[CustomizationShopItems.CurrentChatacter].Select(kv => GetEquippedItem(kv.Key));
            }
        }
    }
}
