/*
 * Drives the map's skill selector with scripted clicks and drags, then checks the saved progress,
 * the gold and the skill cells a level's panel shows. Each test saves a player with some gold and
 * won levels, opens the map and then the skills window. Icon and Slot find the draggable icons and
 * the numbered slots, and ActiveSkillsCells reads a level's panel cells in grid order. Gold
 * amounts are traced by subtraction: 130 − 40 for a skill − 50 for a slot leaves 40.
 */
using System.Linq;
using Host;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests
{
	// The skill selector on the map: skills dragged into the slots, skills and slots bought, the loadout
	// that the next fight uses.
	public class SkillLoadoutTests : ServerMenuTest
	{
		/// <summary>
		/// The first five levels of the episode, passed to SavePlayer as won; each level name is
		/// paired with 250.
		/// </summary>
		private static readonly (string, int)[] FiveLevelsWon = { ("ep1_level_1", 250), ("ep1_level_2", 250), ("ep1_level_3", 250), ("ep1_level_4", 250), ("ep1_level_5", 250) };

		/// <summary>
		/// Single throws unless exactly one icon matches, so the filter has to drop the second
		/// object an opened skill has.
		/// </summary>
		private static UIDraggedSkillIcon Icon(string skill)
		{
			// Not the copy that an opened skill leaves in its cell.
			return Object.FindObjectsOfType<UIDraggedSkillIcon>().Single(i => i.Skill.name == skill && (i.IsDragDropEnabled || !i.IsOpened));
		}

		/// <summary>
		/// Slots are named from 1 upward under Slots, and are found only while active.
		/// </summary>
		private static GameObject Slot(int number)
		{
			return GameHost.FindActive("Slots/Slot" + number);
		}

		[Fact]
		public void J34_SkillsDraggedIntoSlotsAreTheFightsLoadout_ASkillAndTheFourthSlotAreBought()
		{
			// Starts with 130 gold and five won levels.
			SavePlayer(130, 0, null, FiveLevelsWon);
			OpenMap();
			Run("click SkillsButton", "wait 0.5");

			GameHost.Drag(Icon("heavenly_swords").gameObject, Slot(1));
			UICamera.SimulateClick(Icon("tornado").gameObject);
			Run("click BuyButton", "wait 0.5");
			Assert.Contains("tornado", Progress.OpenedSkills);
			// 130 − 40 for tornado leaves 90.
			Assert.Equal(90, Progress.GoldAmount);

			// Dismisses the popup the purchase shows, then buys slot 4 through its confirm dialog.
			Run("click SkillReceivedPopup(Clone)", "wait 1", "click Slot4/OpenButton", "wait 0.5", "click YesButton", "wait 0.5");
			Assert.True(Slot(4).GetComponent<UISkillSlot>().IsOpened);
			Assert.Equal(1, Progress.ExternalSkillSlots);
			// 90 − 50 for the fourth slot leaves 40, the same 50 the slot price text quotes in the
			// last test.
			Assert.Equal(40, Progress.GoldAmount);
			// Tornado goes into slot 4, so slots 2 and 3 stay empty.
			GameHost.Drag(Icon("tornado").gameObject, Slot(4));

			Run("click CloseButton", "wait 0.5");
			// With slots 2 and 3 empty, the list still holds just the two skills, in slot order.
			Assert.Equal(new[] { "heavenly_swords", "tornado" }, Progress.SelectedSkillsModifiable);
			// Checked after the close, the server's copy of the progress also holds 40 gold.
			Assert.Equal(40, ServerProgress.GoldAmount);

			Run("click ep1_level_6", "wait 0.5");
			// Four slots with two selected: the two icons in order, then two empty cells.
			var shown = ActiveSkillsCells();
			// Three base cells plus the bought fourth make four. The first two cells must carry
			// each selected skill's icon sprite from Menu.SkillMap.
			Assert.Equal(new[] { "heavenly_swords", "tornado" }.Select(s => Menu.SkillMap[s].IconSprite), shown.Take(2).Select(c => c.GetComponent<UI2DSprite>().sprite2D));
			Assert.Equal(new[] { "Skill_Cell", "Skill_Cell" }, shown.Skip(2).Select(c => c.GetComponent<UISprite>().spriteName));
			StartFromMap("ep1_level_6");
			// The started fight's skills match the selector's order.
			Assert.Equal(new[] { "heavenly_swords", "tornado" }, SkillsController.Instance.CurrentSkills.Select(s => s.SkillName));
		}

		private static Transform[] ActiveSkillsCells()
		{
			// Children come in the grid's order, which the tests read as slot order.
			return GameHost.FindActive("ActiveSkills").GetComponent<UIGrid>().GetChildList().ToArray();
		}

		private static bool Shown(Transform cell, string child)
		{
			var found = cell.Find(child);
			// Find gives null for a missing child, and activeSelf ignores inactive parents.
			return found != null && found.gameObject.activeSelf;
		}

		[Fact]
		public void EmptyCellsAreHighlightedWhileAnOpenedSkillWaits_LockedWhereTheLevelAllowsNoSkills()
		{
			// No gold, and seven won levels, so both heavenly_swords and tornado open.
			SavePlayer(0, 0, null, FiveLevelsWon.Concat(new[] { ("ep1_level_6", 250), ("ep1_level_7", 250) }).ToArray());
			OpenMap();
			// Opening the skills opens those that the won levels give: heavenly_swords and tornado.
			Run("click SkillsButton", "wait 0.5", "click CloseButton", "wait 0.5");
			Run("click ep1_level_5", "wait 0.5");
			var cells = ActiveSkillsCells();
			// Without a bought slot, the panel has three cells.
			Assert.Equal(3, cells.Length);
			Assert.All(cells, c => Assert.True(Shown(c, "EmptySlotHighlight(Clone)")));
			Assert.All(cells, c => Assert.False(Shown(c, "Lock")));

			Run("click CloseButton", "wait 0.5", "click SkillsButton", "wait 0.5");
			// Both opened skills selected: two icons and one empty cell, none highlighted.
			GameHost.Drag(Icon("heavenly_swords").gameObject, Slot(1));
			GameHost.Drag(Icon("tornado").gameObject, Slot(2));
			Run("click CloseButton", "wait 0.5", "click ep1_level_5", "wait 0.5");
			cells = ActiveSkillsCells();
			// Where drops the empty cell, which has no UI2DSprite, leaving the two icons in order.
			Assert.Equal(new[] { "heavenly_swords", "tornado" }.Select(s => Menu.SkillMap[s].IconSprite), cells.Select(c => c.GetComponent<UI2DSprite>()).Where(i => i != null).Select(i => i.sprite2D));
			Assert.Equal(3, cells.Length);
			Assert.DoesNotContain(cells, c => Shown(c, "EmptySlotHighlight(Clone)"));

			// The defender level allows no skills: no icon, three locked cells.
			Run("click CloseButton", "wait 0.5", "click ep1_level_8", "wait 0.5");
			cells = ActiveSkillsCells();
			// Every cell shows the plain Skill_Cell sprite, with no skill icon.
			Assert.Equal(new[] { "Skill_Cell", "Skill_Cell", "Skill_Cell" }, cells.Select(c => c.GetComponent<UISprite>().spriteName));
			Assert.All(cells, c => Assert.True(Shown(c, "Lock")));
		}

		[Fact]
		public void ASlotNotBoughtStaysClosed_TheFifthOffersTheFourthFirst_WithoutGoldNothingOpens()
		{
			// Ten gold is below the 50 the slot costs.
			SavePlayer(10, 0, null, FiveLevelsWon);
			OpenMap();
			Run("click SkillsButton", "wait 0.5");
			var slot4 = Slot(4).GetComponent<UISkillSlot>();

			var home = Icon("heavenly_swords").transform.parent;
			GameHost.Drag(Icon("heavenly_swords").gameObject, slot4.gameObject);
			// Dropped on the unbought slot 4, the icon returns to its own cell and nothing is
			// selected.
			Assert.Equal(home, Icon("heavenly_swords").transform.parent);
			Assert.Empty(UIDraggedSkillIcon.SelectedSkills);

			Run("click Slot5/OpenButton", "wait 0.5");
			// The text is the localized template with {X} replaced by the price 50[g].
			Assert.Equal(Localization.Get("buy_skill_slot").Replace("{X}", "50[g]"), Object.FindObjectOfType<PopupController>().TextLabel.text);
			Run("click YesButton", "wait 0.5");
			Assert.NotNull(Object.FindObjectOfType<FatalFight.Shop.NoMoneyPopup>());
			Assert.Equal(0, Progress.ExternalSkillSlots);
			// The purchase is refused, so no slot is added and the gold stays 10.
			Assert.Equal(10, Progress.GoldAmount);
			Run("wait 1.5");
			// After the no-money popup, the menu moves to the health shop.
			Assert.Equal(MainMenuController.MainMenuState.HealthShop, Menu.MenuState);
			Assert.False(slot4.IsOpened);
		}
	}
}
