using UniversalLib;

namespace FatalFight.Shop
{
	/// <summary>
	/// Purchases sold for gems (gold).
	/// </summary>
	public static class GemProductProfile
	{
		/// <summary>
		/// The two extra skill slots, the first and the second one bought.
		/// </summary>
		public static class Product
		{
			public const IngameCurrencyPurchase SkillSlot = IngameCurrencyPurchase.SkillSlot4;
			public const IngameCurrencyPurchase SkillSlot2 = IngameCurrencyPurchase.SkillSlot5;
		}
	}
}
