using System;
using System.Collections.Generic;
using System.Linq;

namespace UniversalLib
{
    /// <summary>
    /// Progress as both the device and the server keep it. Every value lives in a public field,
    /// because the serializer writes fields only; the currency properties read and write the
    /// consumables.
    /// </summary>
    [Serializable]
    public class PlayerProgressBase
    {
        /// <summary>
        /// Time of day (UTC) at which a new day starts for daily refills.
        /// </summary>
        public static readonly TimeSpan NewDayUTCTime = TimeSpan.FromHours(3);

        private static readonly Random KeyRandom = new Random();

        public Dictionary<string, LevelProgressData> Progress = new Dictionary<string, LevelProgressData>();

        public CustomizationShopItems CustomizeationShopItems = new CustomizationShopItems();

        /// <summary>
        /// Stored amounts, XOR-ed with ConsumablesKey while encrypted.
        /// </summary>
        public Dictionary<ConsumableType, int> Consumables = new Dictionary<ConsumableType, int>();

        /// <summary>
        /// 0 while the consumables are stored plain.
        /// </summary>
        public int ConsumablesKey;

        public int GoldAmount
        {
            get { return GetConsumable(ConsumableType.Gold); }
            set { SetConsumable(ConsumableType.Gold, value); }
        }

        public int SilverAmount
        {
            get { return GetConsumable(ConsumableType.Silver); }
            set { SetConsumable(ConsumableType.Silver, value); }
        }

        public int GetConsumable(ConsumableType type)
        {
            int stored;
            return Consumables.TryGetValue(type, out stored) ? stored ^ ConsumablesKey : 0;
        }

        public void SetConsumable(ConsumableType type, int value)
        {
            Consumables[type] = value ^ ConsumablesKey;
        }

        public void AddConsumable(ConsumableType type, int amount)
        {
            SetConsumable(type, GetConsumable(type) + amount);
        }

        /// <summary>
        /// Adds to the consumable a shop item type stands for; costumes and special items stand
        /// for none and add nothing.
        /// </summary>
        public void AddConsumable(ItemType type, int amount)
        {
            ConsumableType consumable;
            if (TryGetConsumableType(type, out consumable))
            {
                AddConsumable(consumable, amount);
            }
        }

        /// <summary>
        /// Hides the amounts in memory under a new key; does nothing while they are hidden already.
        /// </summary>
        public void TryEncryptConsumables()
        {
            if (ConsumablesKey != 0)
            {
                return;
            }

            int key;
            lock (KeyRandom)
            {
                key = KeyRandom.Next(1, int.MaxValue);
            }

            RecodeConsumables(key);
        }

        public void TryDecryptConsumables()
        {
            if (ConsumablesKey == 0)
            {
                return;
            }

            RecodeConsumables(0);
        }

        /// <summary>
        /// Makes the collections that a save or an older server copy may lack.
        /// </summary>
        public virtual void OnDeserialized()
        {
            if (Progress == null)
            {
                Progress = new Dictionary<string, LevelProgressData>();
            }

            RemoveEmptyLevels();

            if (CustomizeationShopItems == null)
            {
                CustomizeationShopItems = new CustomizationShopItems();
            }

            CustomizeationShopItems.OnDeserialized();

            if (Consumables == null)
            {
                Consumables = new Dictionary<ConsumableType, int>();
                ConsumablesKey = 0;
            }
        }

        protected void RemoveEmptyLevels()
        {
            foreach (string levelName in Progress.Where(p => p.Value == null).Select(p => p.Key).ToList())
            {
                Progress.Remove(levelName);
            }
        }

        internal static bool TryGetConsumableType(ItemType type, out ConsumableType consumable)
        {
            switch (type)
            {
                case ItemType.Gold:
                    consumable = ConsumableType.Gold;
                    return true;
                case ItemType.Silver:
                    consumable = ConsumableType.Silver;
                    return true;
                case ItemType.Lives:
                    consumable = ConsumableType.Live;
                    return true;
                // Bought stamina is extra stamina: the daily refill overwrites the regular amount.
                case ItemType.Stamina:
                    consumable = ConsumableType.ExtraStamina;
                    return true;
                default:
                    consumable = default(ConsumableType);
                    return false;
            }
        }

        private void RecodeConsumables(int key)
        {
            foreach (ConsumableType type in Consumables.Keys.ToList())
            {
                Consumables[type] = Consumables[type] ^ ConsumablesKey ^ key;
            }

            ConsumablesKey = key;
        }
    }
}
