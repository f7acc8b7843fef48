using System;
using System.Collections.Generic;

namespace UniversalLib
{
    /// <summary>
    /// Owned customization items and what each character wears. EquipedItems is the current
    /// character's set, so switching the character switches the set and keeps the other
    /// character's items for when it comes back.
    /// </summary>
    [Serializable]
    public class CustomizationShopItems
    {
        private const IngameCurrencyPurchase DefaultCharacter = IngameCurrencyPurchase.Monk;

        public List<IngameCurrencyPurchase> PurchasedItems = new List<IngameCurrencyPurchase>();

        public IngameCurrencyPurchase CurrentChatacter = DefaultCharacter;

        public Dictionary<IngameCurrencyPurchase, Dictionary<ItemType, IngameCurrencyPurchase>> EquipedCharacterItems =
            new Dictionary<IngameCurrencyPurchase, Dictionary<ItemType, IngameCurrencyPurchase>>();

        public CustomizationShopItems()
        {
            GetCharacterItems(CurrentChatacter);
        }

        public Dictionary<ItemType, IngameCurrencyPurchase> EquipedItems
        {
            get { return GetCharacterItems(CurrentChatacter); }
        }

        /// <summary>
        /// The character slot always holds the current character; other slots are null when empty.
        /// </summary>
        public IngameCurrencyPurchase? GetItem(ItemType type)
        {
            if (type == ItemType.Character)
            {
                return CurrentChatacter;
            }

            IngameCurrencyPurchase item;
            return EquipedItems.TryGetValue(type, out item) ? item : (IngameCurrencyPurchase?) null;
        }

        public void SetItem(ItemType type, IngameCurrencyPurchase item)
        {
            if (type == ItemType.Character)
            {
                CurrentChatacter = item;
                GetCharacterItems(item);
                return;
            }

            EquipedItems[type] = item;
        }

        /// <summary>
        /// Clearing the character slot goes back to the starting character.
        /// </summary>
        public void RemoveItem(ItemType type)
        {
            if (type == ItemType.Character)
            {
                SetItem(ItemType.Character, DefaultCharacter);
                return;
            }

            EquipedItems.Remove(type);
        }

        internal void OnDeserialized()
        {
            if (PurchasedItems == null)
            {
                PurchasedItems = new List<IngameCurrencyPurchase>();
            }

            if (EquipedCharacterItems == null)
            {
                EquipedCharacterItems = new Dictionary<IngameCurrencyPurchase, Dictionary<ItemType, IngameCurrencyPurchase>>();
            }

            GetCharacterItems(CurrentChatacter);
        }

        /// <summary>
        /// Creates the character's set when it has none, because EquipItems reads the current
        /// character's set straight from EquipedCharacterItems.
        /// </summary>
        private Dictionary<ItemType, IngameCurrencyPurchase> GetCharacterItems(IngameCurrencyPurchase character)
        {
            Dictionary<ItemType, IngameCurrencyPurchase> items;
            if (!EquipedCharacterItems.TryGetValue(character, out items) || items == null)
            {
                items = new Dictionary<ItemType, IngameCurrencyPurchase>();
                EquipedCharacterItems[character] = items;
            }

            return items;
        }
    }
}
