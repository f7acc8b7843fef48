using System;
using System.Collections.Generic;

namespace UniversalLib
{
    /// <summary>
    /// Price table of the in-game purchases. Current starts empty and is replaced by the table the
    /// server or the shop data provides.
    /// </summary>
    [Serializable]
    public class IngamePrices
    {
        private static IngamePrices _current = new IngamePrices();

        public static IngamePrices Current
        {
            get { return _current; }
            set { _current = value ?? new IngamePrices(); }
        }

        public Dictionary<IngameCurrencyPurchase, Price> Prices = new Dictionary<IngameCurrencyPurchase, Price>();

        /// <summary>
        /// Only purchases that give a consumable have a product; the rest are owned once bought.
        /// </summary>
        public Dictionary<IngameCurrencyPurchase, Product> Products = new Dictionary<IngameCurrencyPurchase, Product>();
    }
}
