namespace UniversalLib
{
    /// <summary>
    /// Shop tab and equipment slot. The currency tabs have several names for one value.
    /// </summary>
    public enum ItemType
    {
        None = 0,

        Character = 1,
        Hat = 2,
        Body = 3,
        Accessory = 4,
        Body_Acessories = 5,
        Aura = 6,
        Skin = 7,
        Heels = 8,
        Hero = 9,

        Special = 10,

        Gold = 11,
        IngamePurchaseGold = Gold,
        Gem = Gold,
        HardCurrency = Gold,

        Silver = 12,
        IngamePurchaseSilver = Silver,
        Coin = Silver,

        Lives = 13,
        Stamina = 14
    }
}
