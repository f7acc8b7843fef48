using System;

namespace UniversalLib
{
    /// <summary>
    /// What an in-game purchase costs, in one currency.
    /// </summary>
    [Serializable]
    public class Price
    {
        public ConsumableType Type;
        public int Value;

        public Price()
        {
        }

        public Price(int value, int type)
            : this(value, (ConsumableType) type)
        {
        }

        public Price(int value, ConsumableType type)
        {
            Value = value;
            Type = type;
        }
    }
}
