/*
 * A customization shop item whose heavy assets (buff, mesh, texture and model prefab) live in a
 * separate data asset. The asset is loaded from Resources by a path built from Name.
 */
using JetBrains.Annotations;
using UnityEngine;
using UniversalLib;

namespace FatalFight.Shop
{
    public class CustomizationShopItem : ShopItem
    {
        /// <summary>
        /// Chains to the parameterless constructor so _data is set up before the fields are
        /// assigned.
        /// </summary>
        public CustomizationShopItem(string trueName, ItemType itype, string nameKey, string descriptionKey, string spriteName) : this()
        {
            this.Name = trueName;
            this.ItemType = itype;
            this.NameKey = nameKey;
            this.DescriptionKey = descriptionKey;
            this.SpriteName = spriteName;
        }

        [UsedImplicitly]
        public CustomizationShopItem()
        {
            // The lambda reads Name when it runs, not when the object is built. For example, a
            // Name of "Hat1" gives the path "DesignData/CustomizationItemsData/Hat1".
            _data = new WeakReference<CustomizationShopItemData>
                (() => Resources.Load<CustomizationShopItemData>("DesignData/CustomizationItemsData/" + Name));
        }

        // Properties
        public ItemBuffProfile Buff
        {
            get { return Data.Buff; }
        }
        // Set in Unity
        public bool DontHideStandartModel;
        public Sprite CharacterIconSprite;
        public IngameCurrencyPurchase ItIsCharacter;

        private static WeakReference<CustomizationShopItem[]> _allItems
            = new WeakReference<CustomizationShopItem[]>
                (() => Resources.LoadAll<CustomizationShopItem>("DesignData/Shops/"));

        public static CustomizationShopItem[] AllItems
        {
            get { return _allItems; }
        }

        private WeakReference<CustomizationShopItemData> _data;
        public CustomizationShopItemData Data { get { return _data; } }
        
        public Mesh Mesh { get { return Data.Mesh; } }
        public Texture Texture { get { return Data.Texture; } }
        public GameObject FBX { get { return Data.FBX; } }
        /// <summary>
        /// Reports the item as non-consumable.
        /// </summary>
        public override bool IsConsumableProduct { get { return false; } }
    }
}
