/*
 * Fills one row of an offer's contents list from a consumable entry, a shop item or a skill
 * profile. Each row shows either an atlas sprite or a standalone sprite and disables the other.
 * Every overload first runs the shared appear tween, delayed by grid index.
 */
using UnityEngine;

namespace FatalFight.Shop
{
	public class SpecialOffersItemTab : MonoBehaviour
	{
		[SerializeField]
		UILabel LabelCount;

		[SerializeField]
		UISprite ItemSprite;

		[SerializeField]
		UI2DSprite SimpleSprite;

		[SerializeField]
		UILabel LabelName;

		[SerializeField]
		UIAtlas ConsumablesAtlas;

		[SerializeField]
		UIAtlas CustomizationAtlas;

		public int AppearTweenGroup = 8;
		public float AppearDelayPerIndex = 0.2f;

		public void Initialize( MainPackShopItem.PurchasedItemsEntry item, int indexGrid )
		{
			Initialize( indexGrid );
			LabelCount.text = "x" + item.amount;
			LabelName.text = Localization.Get( item.descriptionKey );
			// Falls back to the raw key when localization yields nothing.
			if( LabelName.text == null || LabelName.text.Length == 0 )
				LabelName.text = item.descriptionKey;
			SimpleSprite.enabled = false;
			ItemSprite.atlas = ConsumablesAtlas;
			ItemSprite.spriteName = item.spriteName;
		}

		public void Initialize( ShopItem item, int indexGrid )
		{
			Initialize( indexGrid );
			LabelCount.text = "x1";
			LabelName.text = Localization.Get( item.NameKey );
			var customizationItem = item as CustomizationShopItem;

			// Customization items with a character icon use the standalone sprite; all others use
			// the customization atlas.
			if( customizationItem != null && customizationItem.CharacterIconSprite != null )
			{
				ItemSprite.enabled = false;
				SimpleSprite.sprite2D = customizationItem.CharacterIconSprite;
			}
			else
			{
				SimpleSprite.enabled = false;
				ItemSprite.atlas = CustomizationAtlas;
				ItemSprite.spriteName = item.SpriteName;
			}
		}

		public void Initialize( SkillProfile item, int indexGrid )
		{
			Initialize( indexGrid );
			LabelCount.text = "x1";
			LabelName.text = Localization.Get( item.NameKey );
			ItemSprite.enabled = false;
			SimpleSprite.sprite2D = item.IconSprite;
		}

		/// <summary>
		/// Stops the tweener and restores the button's default color to full opacity.
		/// </summary>
		public void OnNotificatiobnEnded( UITweener tweener, UIButton button )
		{
			tweener.enabled = false;
			var color = button.defaultColor;
			color.a = 1;
			button.defaultColor = color;
		}

		void Initialize( int indexInGrid )
		{
			foreach( var tweener in GetComponentsInChildren<UITweener>( true ) )
			{
				if( tweener.tweenGroup == AppearTweenGroup )
				{
					// Index 2 at 0.2 seconds each waits 0.4 seconds.
					tweener.delay = indexInGrid * AppearDelayPerIndex;
					tweener.ResetToBeginning();
					tweener.PlayForward();
				}
			}
		}
	}
}
