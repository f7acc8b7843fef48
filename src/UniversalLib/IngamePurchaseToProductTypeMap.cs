/*
 * Holds one static lookup from in-game purchase to store product type, built once when the class
 * is first used. Purchases that are not keys here, such as the characters, resurrections, boosters
 * and lives, have no store product in it.
 */
using System.Collections.Generic;

namespace UniversalLib
{
    /// <summary>
    /// Purchases that are paid with real money, and the store product each one is sold as.
    /// </summary>
    public static class IngamePurchaseToProductTypeMap
    {
        /// <summary>
        /// Several enum names share the AD_FREE value, so RemoveAds, PKG_REMOVE_ADS and
        /// DisableAdsFB all find this same entry. The collection initializer calls Add, so listing
        /// a key twice, even under an alias, throws when the class is first touched. The field is
        /// readonly, but the dictionary behind it can still be changed at run time.
        /// </summary>
        public static readonly Dictionary<IngameCurrencyPurchase, ProductType> Map = new Dictionary<IngameCurrencyPurchase, ProductType>
        {
            { IngameCurrencyPurchase.AD_FREE, ProductType.PACKAGE_REMOVE_ADS },

            { IngameCurrencyPurchase.G_29900, ProductType.GOLD_1 },
            { IngameCurrencyPurchase.S_10000, ProductType.SILVER_1 },

            { IngameCurrencyPurchase.SpecialOffer_paklon, ProductType.PACKAGE_START },
            { IngameCurrencyPurchase.SpecialOffer_farmer, ProductType.PACKAGE_STUDENT },
            { IngameCurrencyPurchase.SpecialOffer_vampire, ProductType.PACKAGE_NINJA },
            { IngameCurrencyPurchase.SpecialOffer_superhero, ProductType.PACKAGE_MASTER },
            { IngameCurrencyPurchase.SpecialOffer_slayer, ProductType.PACKAGE_GRAND_MASTER },

            { IngameCurrencyPurchase.SkillSlot4, ProductType.SKILL_SLOT_4 },
            { IngameCurrencyPurchase.SkillSlot5, ProductType.SKILL_SLOT_5 },

            { IngameCurrencyPurchase.Skill_Earth_Quake, ProductType.SKILL_EARTH_QUAKE },
            { IngameCurrencyPurchase.Skill_Frost_Ray, ProductType.SKILL_FROST_RAY },
            { IngameCurrencyPurchase.Skill_Heavenly_Sword, ProductType.SKILL_HEAVENLY_SWORD },
            { IngameCurrencyPurchase.Skill_Internal_Reserves, ProductType.SKILL_INTERNAL_RESERVES },
            { IngameCurrencyPurchase.Skill_Ki_Strikes, ProductType.SKILL_KI_STRIKES },
            { IngameCurrencyPurchase.Skill_Lesser_Deflection, ProductType.SKILL_LESSER_DEFLECTION },
            { IngameCurrencyPurchase.Skill_Ranged_Mastery, ProductType.SKILL_RANGED_MASTERY },
            { IngameCurrencyPurchase.Skill_Tornado, ProductType.SKILL_TORNADO },
            { IngameCurrencyPurchase.Skill_Weakness, ProductType.SKILL_WEAKNESS },
            { IngameCurrencyPurchase.Skill_Weapon_Mastery, ProductType.SKILL_WEAPON_MASTERY },
            { IngameCurrencyPurchase.Skill_Wings_Of_The_Phoenix, ProductType.SKILL_WINGS_OF_THE_PHOENIX },
            { IngameCurrencyPurchase.Skill_Winter_Chill, ProductType.SKILL_WINTER_CHILL },

            { IngameCurrencyPurchase.Gatekeeper_1, ProductType.GATEKEEPER_1 }
        };
    }
}
