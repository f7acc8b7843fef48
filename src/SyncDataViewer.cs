using System.Linq;
using FatalFight.Shop;
using JetBrains.Annotations;
using UniversalLib;
using UnityEngine;

/// <summary>
///   Компонент, выводящий данные, используемые для определения, какой прогресс будет использоваться в случае рассинхронизации.
/// </summary>
public class SyncDataViewer : MonoBehaviour
{
	public UIButton Button;

	/// <summary>
	///   Лейбл для вывода количества завершённых уровней.
	/// </summary>
	public UILabel LevelsLabel;

	/// <summary>
	///   Лейбл для вывода количества костюмов.
	/// </summary>
	public UILabel CostumesLabel;

	/// <summary>
	///   Лейбл для вывода количества золотых монет.
	/// </summary>
	public UILabel GoldLabel;

	/// <summary>
	///   Лейбл для вывода количества серебряных монет.
	/// </summary>
	public UILabel SilverLabel;

	/// <summary>
	///   Выбранный персонаж.
	/// </summary>
	public UILabel CharacterName;

	/// <summary>
	///   Иконка выбранного персонажа.
	/// </summary>
	public UI2DSprite CharacterIcon;

	public int LevelsCompleted;
	public int Items;

	/// <summary>
	/// Fills the labels from one progress snapshot; LevelsCompleted is read later by
	/// SynchronizationDialog to warn before a choice.
	/// </summary>
	public void Init([NotNull] PlayerProgressBase progress)
	{
		CustomizationShopItem[] allItems = CustomizationShopItem.AllItems;
		LevelsCompleted = progress.Progress.Values.Count(l => l.IsPlayableCampaignLevel);
		Items = allItems.Count(item => progress.CustomizeationShopItems.PurchasedItems.Contains(item.IngamePurchaseType));
		LevelsLabel.text = LevelsCompleted.ToString();
		CostumesLabel.text = Items.ToString();
		GoldLabel.text = progress.GoldAmount.ToString();
		SilverLabel.text = progress.SilverAmount.ToString();
		// First throws if the current character is not among AllItems.
		CustomizationShopItem character = allItems.First(i => i.IngamePurchaseType == progress.CustomizeationShopItems.CurrentChatacter);
		CharacterName.text = Localization.Get(character.NameKey);
		CharacterIcon.sprite2D = character.CharacterIconSprite;
	}
}
