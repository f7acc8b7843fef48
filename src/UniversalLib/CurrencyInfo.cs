using System;

namespace UniversalLib
{
    /// <summary>
    /// An amount (a total, a chance or a factor) tagged with the currency it is about. Drops and
    /// totals are tagged Silver, Gold, DoubleSilver, Stamina or Booster; the older names
    /// Diamond and Coin stand for Gold, Artifact for Silver.
    /// </summary>
    [Serializable]
    public class CurrencyInfo
    {
        public enum Currency
        {
            Gold = 0,
            Diamond = Gold,
            Coin = Gold,

            Silver = 1,
            Artifact = Silver,

            DoubleSilver = 2,
            Stamina = 3,
            Booster = 4
        }

        public float Value;
        public Currency Type;

        public CurrencyInfo(float value, Currency type)
        {
            Value = value;
            Type = type;
        }

        public static CurrencyInfo operator *(CurrencyInfo currency, float factor)
        {
            return new CurrencyInfo(currency.Value * factor, currency.Type);
        }
    }
}
