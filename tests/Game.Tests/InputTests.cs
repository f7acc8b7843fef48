/*
 * Checks the keyboard and gamepad input of the menus and of combat through the game's own dialogs
 * and typed keys. Rebinding happens in the keyboard mapping dialog, which saves the keyboard map
 * to PlayerPrefs. Combat tests then confirm that both default and rebound keys make the hero
 * strike. Menu tests check that the on-screen legend follows the bindings and that a gamepad build
 * drives a cursor.
 */
using System.Linq;
using BuildSettings;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class InputTests : MenuTest
	{
		/// <summary>
		/// Reads one shown row of the mapping grid: its action name, then its three key slots.
		/// Inactive rows are skipped, so row 0 is the first visible row.
		/// </summary>
		private static string[] KeyLabels(int row)
		{
			var rows = GameHost.FindActive("Grid").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
			return new[] { "Name", "Key1/Label", "Key2/Label", "Key3/Label" }.Select(path => rows[row].Find(path).GetComponent<UILabel>().text).ToArray();
		}

		private static string Legend()
		{
			return GameHost.FindActive("ControlsHelp").GetComponent<UILabel>().text;
		}

		/// <summary>
		/// Goes from the current screen through the options dialog to the keyboard mapping dialog,
		/// waiting after each click so the next dialog is open.
		/// </summary>
		private void OpenKeyboardMapping()
		{
			Run("wait 1", "click OptionsButton", "wait 0.5", "click KeyboardButton", "wait 0.5");
		}

		[Fact]
		public void J51_ArrowKeysStrikeAsTapsDoAndARemappedKeyIsSavedAndStrikes()
		{
			// The rebinding runs on the map before the level loads, so the level starts with the
			// saved keyboard map.
			StartLevel("ep1_level_1", () =>
			{
				OpenKeyboardMapping();
				Assert.Equal(new[] { "Left Hit", "Left Arrow", "", "" }, KeyLabels(0));
				Assert.Equal(new[] { "Right Hit", "Right Arrow", "", "" }, KeyLabels(1));
				// Each click on a slot opens the key popup, and the next typed key fills that
				// slot.
				Run("click Key2", "wait 0.2", "key A", "click Key3", "wait 0.2", "key D");
				Assert.Equal(new[] { "Left Hit", "Left Arrow", "A", "D" }, KeyLabels(0));
				Run("click ApplyKeysButton", "wait 0.5");
				Assert.Null(GameHost.FindActive("InputMappingDialog(Clone)"));
				// The saved map stores key codes as numbers, so the check looks for the integer
				// value of each KeyCode.
				Assert.Contains(((int)KeyCode.A).ToString(), PlayerPrefs.GetString("Rewired.Player0.KeyboardMap"));
				Assert.Contains(((int)KeyCode.D).ToString(), PlayerPrefs.GetString("Rewired.Player0.KeyboardMap"));
			});

			foreach (var key in new[] { "LeftArrow", "RightArrow", "A" })
			{
				// A was bound to row 0, Left Hit, so only RightArrow strikes to the right.
				var side = key == "RightArrow" ? UnitBase.Side.Right : UnitBase.Side.Left;
				// Taps clear the other side until an enemy comes within reach on this one.
				PlayUntil(() => InReach(side) != null);
				Run("key " + key);
				Assert.Equal(Unit.UnitState.Attack, Hero.CurrentState);
				Assert.False(Hero.IsMissed);
			}
			Assert.True(Score > 0);
		}

		// Escape is the back key, and in the key popup it clears the slot: the popup keeps the back
		// key from closing the dialog under it. Cancel brings back the keys saved before.
		[Fact]
		public void EscapeInTheKeyPopupClearsTheSlotWithoutGoingBack_CancelRestoresTheSavedKeys()
		{
			GameHost.Start();
			OpenKeyboardMapping();
			Run("click Key1", "wait 0.2", "key Escape", "wait 0.2");
			Assert.Equal(new[] { "Left Hit", "", "", "" }, KeyLabels(0));
			Assert.NotNull(GameHost.FindActive("InputMappingDialog(Clone)"));
			Assert.Null(GameHost.FindActive("KeyMappingPopup(Clone)"));

			Run("click CancelKeysButton", "wait 0.5", "click KeyboardButton", "wait 0.5");
			Assert.Equal(new[] { "Left Hit", "Left Arrow", "", "" }, KeyLabels(0));
		}

		// The legend names the open screen's keys on the player's keyboard map. The keyboard dialog
		// offers only the hits, which no legend names, so its key popup is opened here for Back.
		[Fact]
		public void J51_TheLegendShowsTheOpenScreensKeysAsRebound()
		{
			SaveReturningPlayer();
			OpenMap();
			Assert.Equal("Right Arrow/Left Arrow Scroll    Escape Back", Legend());

			var map = Rewired.ReInput.players.GetPlayer(0).controllers.maps.GetMap(Rewired.ControllerType.Keyboard, 0, 0, 0);
			// Opens the key popup directly on the Back action, so the next typed key, Backspace,
			// replaces Escape in that binding.
			Menu.ShowKeyMappingPopup().GetComponent<FatalFight.GUI.KeyMappingPopup>().Init(map, map.ElementMapsWithAction(RewiredActions.Back).First(), RewiredActions.Back, true, null);
			Run("wait 0.2", "key Backspace", "click ep1_level_1", "wait 0.5");
			Assert.Equal("Up Arrow/Down Arrow Scroll    Backspace Back", Legend());
		}

		[Fact]
		public void J51_OnAGamepadKitTheStickMovesTheCursorAndScrollsALongList()
		{
			// The build type is set before Start so the game boots with the gamepad cursor.
			AppVersionProfile.Profile.CurrentBuildType = BuildType.GSGameKit;
			GameHost.Start();
			Run("wait 2");
			Vector2 start = GUIMouseCursor.Position;
			Assert.Equal(GUIMouseCursor.ControlDevice.Gamepad, GUIMouseCursor.ControlType);
			Assert.True(GameHost.FindActive("Cursor").activeInHierarchy);

			// Holding D for ten frames moves the cursor right without changing its height.
			Input.QueueKeyDown(KeyCode.D);
			Frames(10);
			Input.QueueKeyUp(KeyCode.D);
			Frames(2);
			Assert.True(GUIMouseCursor.Position.x > start.x);
			Assert.Equal(start.y, GUIMouseCursor.Position.y);

			Run("click OptionsButton", "wait 0.5", "click ChooseLanguage", "wait 0.2");
			var list = GameHost.FindActive("List").transform;
			float y = list.localPosition.y;
			// Holding DownArrow scrolls the language list, which raises the list's local y.
			Input.QueueKeyDown(KeyCode.DownArrow);
			Frames(5);
			Input.QueueKeyUp(KeyCode.DownArrow);
			Frames(2);
			Assert.True(list.localPosition.y > y);
		}
	}
}
