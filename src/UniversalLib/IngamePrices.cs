using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UniversalLib
{
    /// <summary>
    /// Price table of the in-game purchases, shared by the game and its server. Current is the
    /// table shipped with the library (IngamePrices.json) until another one is set.
    /// </summary>
    [Serializable]
    public class IngamePrices
    {
        private static IngamePrices _current;

        public static IngamePrices Current
        {
            get { return _current ?? (_current = Load()); }
            set { _current = value ?? new IngamePrices(); }
        }

        private static IngamePrices Load()
        {
            using (Stream stream = typeof(IngamePrices).Assembly.GetManifestResourceStream("UniversalLib.IngamePrices.json"))
            {
                var options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
                return stream == null ? new IngamePrices() : JsonSerializer.Deserialize<IngamePrices>(stream, options);
            }
        }

        public Dictionary<IngameCurrencyPurchase, Price> Prices = new Dictionary<IngameCurrencyPurchase, Price>();

        /// <summary>
        /// Only purchases that give a consumable have a product; the rest are owned once bought.
        /// </summary>
        public Dictionary<IngameCurrencyPurchase, Product> Products = new Dictionary<IngameCurrencyPurchase, Product>();
    }
}
