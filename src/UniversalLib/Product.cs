using System;

namespace UniversalLib
{
    /// <summary>
    /// What a purchase gives: an amount of one consumable.
    /// </summary>
    [Serializable]
    public class Product
    {
        public ConsumableType Type;
        public int Value;

        public Product()
        {
        }

        public Product(int type, int value)
            : this((ConsumableType) type, value)
        {
        }

        public Product(ConsumableType type, int value)
        {
            Type = type;
            Value = value;
        }

        /// <summary>
        /// A shop item type that stands for no consumable (a costume, a special item) cannot be a
        /// product.
        /// </summary>
        public Product(ItemType type, int value)
        {
            if (!PlayerProgressBase.TryGetConsumableType(type, out Type))
            {
                throw new ArgumentException("Item type " + type + " is not a consumable", "type");
            }

            Value = value;
        }
    }
}
