namespace UniversalLib
{
    /// <summary>
    /// Currencies and consumables of the player. Older names stay as aliases of the same value, so
    /// a value stored under one name is read under the other. The booster values are shared with
    /// the Boosters enum.
    /// </summary>
    public enum ConsumableType
    {
        Gold = 0,
        IngameCurrencyGold = Gold,
        gem = Gold,
        GoldWallet = Gold,
        GoldOne = Gold,

        Silver = 1,
        IngameCurrencySilver = Silver,
        SilverWallet = Silver,

        // Stars are counted from level scores, never stored or spent.
        Stars = 2,
        Star = Stars,
        LegendaryCoin = Stars,

        RealMoney = 3,
        CurrencyPurchase = RealMoney,

        Live = 4,
        Amulet = 5,
        Stamina = 6,
        ExtraStamina = 7,
        BonusStamina = 8,
        IngameShareAdds = 9,

        SlowTime = 20,
        CriticalShots = 21,
        GoldMultiplier = 22,
        StartUpHealth = 23,
        DamageBlock = 24,
        Resurrection = 25,
        ScoreMultiplier = 26,

        FreezeBooster = 30,
        BlockerBooster = 31,
        DeadlyRocketBooster = 32,
        EarthquakeBooster = 33,
        HammerBooster = 34,
        MasterKeyBooster = 35,
        SplashShotBooster = 36
    }
}
