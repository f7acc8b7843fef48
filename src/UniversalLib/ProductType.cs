/*
 * Lists the store product identifiers. Only NONE and PACKAGE_REMOVE_ADS have fixed values; each
 * later member takes the previous value plus one. Inserting or reordering members therefore shifts
 * every number after that point and changes what any numeric value saved earlier maps to.
 */
namespace UniversalLib
{
    /// <summary>
    /// Store product (SKU). The remove-ads product has three names for one value.
    /// </summary>
    public enum ProductType
    {
        /// <summary>
        /// NONE is 0, the value of an unset field of this type.
        /// </summary>
        NONE = 0,

        PACKAGE_REMOVE_ADS = 1,
        /// <summary>
        /// These aliases share value 1, so converting 1 to a name may give any of the three, not
        /// necessarily PACKAGE_REMOVE_ADS.
        /// </summary>
        RemoveAdsAndCrosspromo = PACKAGE_REMOVE_ADS,
        Tutorial_NoAd = PACKAGE_REMOVE_ADS,

        /// <summary>
        /// Implicit numbering resumes from the shared value: Infinite_Lives is 2 and
        /// Additional_Skill_1 is 3.
        /// </summary>
        Infinite_Lives,
        Additional_Skill_1,
        Additional_Skill_2,
        BoughtWinrarProduct,
        Free,
        AppPay,

        LIVE_PACK1,
        LIVE_PACK2,
        LIVE_PACK3,
        LIVE_PACK4,

        /// <summary>
        /// Counting on from Infinite_Lives at 2 through LIVE_PACK4 at 11 makes SKILL_SLOT_4 12 and
        /// SKILL_SLOT_5 13.
        /// </summary>
        SKILL_SLOT_4,
        SKILL_SLOT_5,

        GATEKEEPER_1,
        GATEKEEPER_2,
        GATEKEEPER_3,
        GATEKEEPER_4,

        DONATE_1,
        DONATE_2,
        DONATE_3,
        DONATE_4,
        DONATE_5,

        GOLD_1,
        GOLD_2,
        GOLD_3,
        GOLD_4,
        GOLD_5,

        SILVER_1,
        SILVER_2,
        SILVER_3,
        SILVER_4,
        SILVER_5,

        PACKAGE_START,
        PACKAGE_STUDENT,
        PACKAGE_NINJA,
        PACKAGE_MASTER,
        PACKAGE_GRAND_MASTER,

        SKILL_EARTH_QUAKE,
        SKILL_FROST_RAY,
        SKILL_HEAVENLY_SWORD,
        SKILL_INTERNAL_RESERVES,
        SKILL_KI_STRIKES,
        SKILL_LESSER_DEFLECTION,
        SKILL_RANGED_MASTERY,
        SKILL_TORNADO,
        SKILL_WEAKNESS,
        SKILL_WEAPON_MASTERY,
        SKILL_WINGS_OF_THE_PHOENIX,
        SKILL_WINTER_CHILL,

        Buy_Box_1,
        Buy_Box_2,
        Buy_Box_3,
        Buy_Box_4,
        Buy_Box_5,
        Buy_Box_6,
        Buy_Box_7,
        Buy_Box_8,

        Buy_Gold_1,
        Buy_Gold_2,
        Buy_Gold_3,
        Buy_Gold_4,
        Buy_Emerald,

        Dragon_Silver_1,
        Dragon_Silver_2,
        Dragon_Silver_3,
        Dragon_Silver_4,
        Dragon_Silver_5,

        Mermaid_Silver_1,
        Mermaid_Silver_2,
        Mermaid_Silver_3,
        Mermaid_Silver_4,
        Mermaid_Silver_5,

        Rest_Silver_1,

        Units_Pack_1,
        Units_Pack_2,
        Units_Pack_3,
        Units_Pack_4,

        Average_Gold_1,
        Average_Gold_2,
        Average_Gold_3,
        Average_Gold_4,

        Small_Gold_1,
        Small_Gold_2,
        Small_Gold_3,
        Small_Gold_4,
        Small_Gold_5,

        Forever_Pack_1,
        Forever_Pack_2,
        Forever_Pack_3,
        Forever_Pack_4,
        /// <summary>
        /// Last member. New ones added after it leave all earlier numbers unchanged.
        /// </summary>
        Forever_Pack_5
    }
}
