/*
 * Shared base for store billing adapters: concrete subclasses supply initialization, purchasing,
 * restoring and price lookup, and this class provides a two-way mapping between the game's
 * ProductType values and store product id strings. GetProductId and GetProductType are virtual and
 * written as mirror images, so each product listed in one has its inverse in the other. For
 * example, GOLD_3 maps to "fatal_fight.gold_pack3" and back to GOLD_3. Adding a product means
 * adding a case to both switches, or lookups in one direction fall through to the default.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UniversalLib;

public abstract class BillingAdapterBase : IBillingAdapter
{
    private static Dictionary<string, int> apo;

    /// <summary>
    /// Store-specific members: Init, PurchaseProduct and RestoreProducts report their results
    /// through callbacks, and GetPrice returns through out parameters rather than a return value.
    /// </summary>
    public abstract List<ProductType> RestoredProducts { get; }
    public abstract bool IsInitialized { get; }

    public abstract void Init(Action<bool> callback);
    public abstract void PurchaseProduct(ProductType productType, Action<PurchaseResultBase> callback);
    public abstract string GetProductPriceForCurrentReginon(ProductType productType);
    public abstract void RestoreProducts(Action<bool> callback);
    public abstract void GetPrice(ProductType productType, out float price, out string currencyCode);

    /// <summary>
    /// Maps a ProductType to its store id; any value with no case here, NONE included, returns
    /// null.
    /// </summary>
    public virtual string GetProductId(ProductType productType)
    {
        switch (productType)
        {
            case ProductType.LIVE_PACK1:
                return "fatal_fight.live_pack_1";
            case ProductType.LIVE_PACK2:
                return "fatal_fight.live_pack_2";
            case ProductType.LIVE_PACK3:
                return "fatal_fight.live_pack_3";
            case ProductType.LIVE_PACK4:
                return "fatal_fight.live_pack_4";
            case ProductType.SKILL_SLOT_4:
                return "fatal_fight.skill_slot_4";
            case ProductType.SKILL_SLOT_5:
                return "fatal_fight.skill_slot_5";
            // Gatekeeper ids use the short form "gateN" rather than the enum name, so ids cannot
            // be built from ProductType names by a rule.
            case ProductType.GATEKEEPER_1:
                return "fatal_fight.gate1";
            case ProductType.GATEKEEPER_2:
                return "fatal_fight.gate2";
            case ProductType.GATEKEEPER_3:
                return "fatal_fight.gate3";
            case ProductType.GATEKEEPER_4:
                return "fatal_fight.gate4";
			case ProductType.DONATE_1:
				return "fatal_fight.donate_1";
			case ProductType.DONATE_2:
				return "fatal_fight.donate_2";
			case ProductType.DONATE_3:
				return "fatal_fight.donate_3";
			case ProductType.DONATE_4:
				return "fatal_fight.donate_4";
			case ProductType.DONATE_5:
				return "fatal_fight.donate_5";
			case ProductType.SKILL_FROST_RAY:
				return "fatal_fight.skill_frost_ray";
			case ProductType.SKILL_HEAVENLY_SWORD:
				return "fatal_fight.skill_heavenly_sword";
			case ProductType.SKILL_INTERNAL_RESERVES:
				return "fatal_fight.skill_internal_reserves";
			case ProductType.SKILL_KI_STRIKES:
				return "fatal_fight.skill_ki_strikes";
			case ProductType.SKILL_LESSER_DEFLECTION:
				return "fatal_fight.skill_lesser_deflection";
			case ProductType.SKILL_RANGED_MASTERY:
				return "fatal_fight.skill_ranged_mastery";
			case ProductType.SKILL_WEAKNESS:
				return "fatal_fight.skill_weakness";
			case ProductType.SKILL_WEAPON_MASTERY:
				return "fatal_fight.skill_weapon_mastery";
			case ProductType.SKILL_WINGS_OF_THE_PHOENIX:
				return "fatal_fight.skill_wings_of_the_phoenix";
			case ProductType.SKILL_WINTER_CHILL:
				return "fatal_fight.skill_winter_chill";
			case ProductType.SKILL_TORNADO:
				return "fatal_fight.skill_tornado";
			case ProductType.SKILL_EARTH_QUAKE:
				return "fatal_fight.skill_earth_quake";
			// Package ids do not follow the enum names either: PACKAGE_START maps to
			// "starter_pack" and PACKAGE_GRAND_MASTER to "grandmaster_pack".
			case ProductType.PACKAGE_START:
				return "fatal_fight.starter_pack";
			case ProductType.PACKAGE_STUDENT:
				return "fatal_fight.student_pack";
			case ProductType.PACKAGE_NINJA:
				return "fatal_fight.ninja_pack";
			case ProductType.PACKAGE_MASTER:
				return "fatal_fight.master_pack";
			case ProductType.PACKAGE_GRAND_MASTER:
				return "fatal_fight.grandmaster_pack";
			case ProductType.PACKAGE_REMOVE_ADS:
				return "fatal_fight.remove_ads";
			// Gold and silver ids put no underscore before the number ("gold_pack1"), unlike live
			// packs ("live_pack_1") and donations.
			case ProductType.GOLD_1:
				return "fatal_fight.gold_pack1";
			case ProductType.GOLD_2:
				return "fatal_fight.gold_pack2";
			case ProductType.GOLD_3:
				return "fatal_fight.gold_pack3";
			case ProductType.GOLD_4:
				return "fatal_fight.gold_pack4";
			case ProductType.GOLD_5:
				return "fatal_fight.gold_pack5";
			case ProductType.SILVER_1:
				return "fatal_fight.silver_pack1";
			case ProductType.SILVER_2:
				return "fatal_fight.silver_pack2";
			case ProductType.SILVER_3:
				return "fatal_fight.silver_pack3";
			case ProductType.SILVER_4:
				return "fatal_fight.silver_pack4";
			case ProductType.SILVER_5:
				return "fatal_fight.silver_pack5";
			default:
				return null;
		}
	}

	/// <summary>
	/// Reverse of GetProductId; string switch matching is exact and case-sensitive, so an id that
	/// differs only in case is treated as unknown.
	/// </summary>
	public virtual ProductType GetProductType(string productType)
	{
		switch(productType)
		{
			case "fatal_fight.live_pack_1":
				return ProductType.LIVE_PACK1;
			case "fatal_fight.live_pack_2":
				return ProductType.LIVE_PACK2;
			case "fatal_fight.live_pack_3":
				return ProductType.LIVE_PACK3;
			case "fatal_fight.live_pack_4":
				return ProductType.LIVE_PACK4;
			case "fatal_fight.skill_slot_4":
				return ProductType.SKILL_SLOT_4;
			case "fatal_fight.skill_slot_5":
				return ProductType.SKILL_SLOT_5;
			case "fatal_fight.gate1":
				return ProductType.GATEKEEPER_1;
			case "fatal_fight.gate2":
				return ProductType.GATEKEEPER_2;
			case "fatal_fight.gate3":
				return ProductType.GATEKEEPER_3;
			case "fatal_fight.gate4":
				return ProductType.GATEKEEPER_4;
			case "fatal_fight.donate_1":
				return ProductType.DONATE_1;
			case "fatal_fight.donate_2":
				return ProductType.DONATE_2;
			case "fatal_fight.donate_3":
				return ProductType.DONATE_3;
			case "fatal_fight.donate_4":
				return ProductType.DONATE_4;
			case "fatal_fight.donate_5":
				return ProductType.DONATE_5;
			case "fatal_fight.skill_frost_ray":
				return ProductType.SKILL_FROST_RAY;
			case "fatal_fight.skill_heavenly_sword":
				return ProductType.SKILL_HEAVENLY_SWORD;
			case "fatal_fight.skill_internal_reserves":
				return ProductType.SKILL_INTERNAL_RESERVES;
			case "fatal_fight.skill_ki_strikes":
				return ProductType.SKILL_KI_STRIKES;
			case "fatal_fight.skill_lesser_deflection":
				return ProductType.SKILL_LESSER_DEFLECTION;
			case "fatal_fight.skill_ranged_mastery":
				return ProductType.SKILL_RANGED_MASTERY;
			case "fatal_fight.skill_weakness":
				return ProductType.SKILL_WEAKNESS;
			case "fatal_fight.skill_weapon_mastery":
				return ProductType.SKILL_WEAPON_MASTERY;
			case "fatal_fight.skill_wings_of_the_phoenix":
				return ProductType.SKILL_WINGS_OF_THE_PHOENIX;
			case "fatal_fight.skill_winter_chill":
				return ProductType.SKILL_WINTER_CHILL;
			case "fatal_fight.skill_tornado":
				return ProductType.SKILL_TORNADO;
			case "fatal_fight.skill_earth_quake":
				return ProductType.SKILL_EARTH_QUAKE;
			case "fatal_fight.starter_pack":
				return ProductType.PACKAGE_START;
			case "fatal_fight.student_pack":
				return ProductType.PACKAGE_STUDENT;
			case "fatal_fight.ninja_pack":
				return ProductType.PACKAGE_NINJA;
			case "fatal_fight.master_pack":
				return ProductType.PACKAGE_MASTER;
			case "fatal_fight.grandmaster_pack":
				return ProductType.PACKAGE_GRAND_MASTER;
			case "fatal_fight.remove_ads":
				return ProductType.PACKAGE_REMOVE_ADS;
			case "fatal_fight.gold_pack1":
				return ProductType.GOLD_1;
			case "fatal_fight.gold_pack2":
				return ProductType.GOLD_2;
			case "fatal_fight.gold_pack3":
				return ProductType.GOLD_3;
			case "fatal_fight.gold_pack4":
				return ProductType.GOLD_4;
			case "fatal_fight.gold_pack5":
				return ProductType.GOLD_5;
			case "fatal_fight.silver_pack1":
				return ProductType.SILVER_1;
			case "fatal_fight.silver_pack2":
				return ProductType.SILVER_2;
			case "fatal_fight.silver_pack3":
				return ProductType.SILVER_3;
			case "fatal_fight.silver_pack4":
				return ProductType.SILVER_4;
			case "fatal_fight.silver_pack5":
				return ProductType.SILVER_5;
			// Unknown ids, and a null id, land here: an error is logged and NONE is returned
			// instead of throwing, so callers must check for NONE.
			default:
				Debug.LogError("product type " + productType + " not found");
				return ProductType.NONE;
		}
	}
}
