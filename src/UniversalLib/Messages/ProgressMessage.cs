/*
 * Groups the record types the device sends for progress changes: consumable gains, consumable
 * uses, level completions and purchases not yet synced.
 */
using System;

namespace UniversalLib.Messages
{
    /// <summary>
    /// Changes to the progress that the device queues for the server.
    /// </summary>
    public class ProgressMessage
    {
        [Serializable]
        public class ConsumableData
        {
            public ConsumableType Type;
            public int AddedAmount;
        }

        [Serializable]
        public class UsedConsumable
        {
            public ConsumableType Type;
            public DateTime UseTimeUtc;
            public string Guid;
        }

        [Serializable]
        public class LevelCompleteData
        {
            public DateTime CompleteTimeUtc;
            /// <summary>
            /// Starts as an empty array, so a level with nothing earned needs no null check unless
            /// a deserializer writes null.
            /// </summary>
            public ConsumableData[] ConsumablesEarned = new ConsumableData[0];
        }

        [Serializable]
        public class NonSyncedPurchase
        {
            public string Guid;
            public IngameCurrencyPurchase Type;
            public Price Price;
            public Product Product;
        }
    }
}
