namespace UniversalLib
{
    /// <summary>
    /// Everything that can be bought in the game. Shop assets are looked up by these names, so a
    /// new asset needs its member here. The remove-ads purchase has four names for one value.
    /// </summary>
    public enum IngameCurrencyPurchase
    {
        // Characters; the monk is the one every profile starts with.
        Monk = 0,
        Purchase_Character_Girl = 1,

        Helmet_1 = 2,
        Body_17 = 3,

        AD_FREE = 4,
        RemoveAds = AD_FREE,
        PKG_REMOVE_ADS = AD_FREE,
        DisableAdsFB = AD_FREE,

        G_29900,
        S_10000,
        IAP_SuperHero_v356,
        WalletOfferPurchased,

        // Special offer packs, cheapest first.
        SpecialOffer_paklon,
        SpecialOffer_farmer,
        SpecialOffer_vampire,
        SpecialOffer_superhero,
        SpecialOffer_slayer,

        // The n-th paid resurrection in one fight.
        Resurrection1,
        Resurrection2,
        Resurrection3,

        SkillSlot4,
        SkillSlot5,

        Skill_Earth_Quake,
        Skill_Frost_Ray,
        Skill_Heavenly_Sword,
        Skill_Internal_Reserves,
        Skill_Ki_Strikes,
        Skill_Lesser_Deflection,
        Skill_Ranged_Mastery,
        Skill_Tornado,
        Skill_Weakness,
        Skill_Weapon_Mastery,
        Skill_Wings_Of_The_Phoenix,
        Skill_Winter_Chill,

        // Lives shop: infinite lives and a pack of lives, both for gold.
        Infinite_Lives,
        Lives_Pack_1,

        // The key that opens the first gate.
        Gatekeeper_1,

        // A booster bought before a level when none is left.
        Booster_Adrenaline,
        Booster_DeathStrike,
        Booster_GetRich,
        Booster_Health,
        Booster_Painkiller,
        Booster_Resurrection,
        Booster_Score,

        // The hat the customization shop's tutorial puts on.
        Monk_Hat_Peasant_Hat
    }
}
