/*
 * Drives the game up to the Map scene against an in-process Server and checks what reaches it.
 * Calls made during play are sent together on the next flush, and the stored list in
 * EncryptedPlayerPrefs empties once the batch is answered. Calls made while the server is down
 * stay stored and go out once on the next sync. A differing server progress asks the player which
 * side to keep. A failed or unanswered call reports false, and the server's clock offset is kept.
 * Each test owns the Server in the field until Dispose, including one it restarted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FatalFight.Shop;
using GameServer;
using Host;
using UnityEngine;
using UniversalLib;
using UniversalLib.Messages;
using Xunit;
using ZentaRia.Utility;

namespace Game.Tests
{
	// The game and the server's stand-in (in-process, on the game's Local address) as the program joins
	// them: events sent in batches, stored calls, progress synchronization, the server clock.
	public class ServerSyncTests : GameTest
	{
		/// <summary>
		/// Key under which RpcClient keeps the calls still waiting for an answer.
		/// </summary>
		private const string StoredCallsKey = "RpcClient.RpcCalls";

		/// <summary>
		/// Not readonly: the stored-calls test stops this server and starts one that saves its
		/// state to a file.
		/// </summary>
		private Server _server = Server.Start();

		public override void Dispose()
		{
			_server.Stop();
			base.Dispose();
		}

		private static string PlayerId
		{
			get { return SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer.SocialNetworkId; }
		}

		private static PlayerProgress DeviceProgress
		{
			get { return InGameData.Instance.Progress.PlayerProgress; }
		}

		private static List<RpcCall> StoredCalls()
		{
			return EncryptedPlayerPrefs.GetOrCreateList<RpcCall>(StoredCallsKey);
		}

		/// <summary>
		/// Names of the calls received after the first count, in arrival order. With count taken
		/// just before a test's actions, only those actions' calls show.
		/// </summary>
		private string[] CallsSince(int count)
		{
			return _server.ReceivedCalls().Skip(count).Select(c => c.FunctionName).ToArray();
		}

		// Starts the program's way up to the Map scene, whose first synchronization runs 0.4 s and 20
		// frames after InGameData starts.
		private void StartToMap()
		{
			GameHost.Start();
			// Steps one frame at a time, at most 60, and stops as soon as the menu controller
			// exists.
			for (int i = 0; i < 60 && MainMenuController.Instance == null; i++)
			{
				Frames(1);
			}
			AddUiRootIfMissing();
		}

		// The popup and dialogs open under the Map scene's 2D UI root (a UIRoot over an orthographic
		// camera); it is added here while the scene lacks it.
		private static void AddUiRootIfMissing()
		{
			// Leaves a scene that already has its 2D root alone, so no second root is made.
			if (MainMenuController.Instance.UIRoot2D != null)
			{
				return;
			}
			var root = new GameObject("UI Root");
			root.AddComponent<UIRoot>();
			var camera = new GameObject("Camera");
			camera.transform.parent = root.transform;
			camera.AddComponent<Camera>().orthographic = true;
		}

		private void Boot()
		{
			StartToMap();
			// 1.5 s leaves room past the first synchronization, so each test starts after device
			// and server have synchronized.
			Run("wait 1.5");
		}

		// As CustomizationShop.EquipItem does for an item the player puts on.
		private static void Equip(ItemType type, IngameCurrencyPurchase purchase)
		{
			// The item is built at runtime rather than loaded, with only the two fields the equip
			// path reads.
			var item = ScriptableObject.CreateInstance<CustomizationShopItem>();
			item.ItemType = type;
			item.IngamePurchaseType = purchase;
			EquipItems.SetItem(type, item);
			ServerController.Instance.UploadEquippedItems();
		}

		// What the combat's end reports: Global.CompleteLevel -> DropController.SaveRewards -> AddConsumables,
		// which adds the rewards to the progress and sends them (ServerController.LevelComplete).
		private static void CompleteLevel(int gold)
		{
			DropController.AddConsumables(new List<ProgressMessage.ConsumableData>
			{
				new ProgressMessage.ConsumableData { Type = ConsumableType.Gold, AddedAmount = gold }
			});
		}

		[Fact]
		public void J46_FinishedLevelUsedLifeAndEquippedItemGoOutInTheNextBatchAndTheServerKeepsThem()
		{
			Boot();
			PlayerProgress before = _server.GetProgress(PlayerId);
			int received = _server.ReceivedCalls().Length;

			CompleteLevel(7);
			LiveController.Instance.OnLiveLost();
			Equip(ItemType.Body, IngameCurrencyPurchase.Body_17);
			// Only two calls are stored, LevelComplete and UseConsumable; UpdateEquippedItems is
			// sent without being kept for resending.
			Assert.Equal(2, StoredCalls().Count);
			// Two frames let the batch go out and its answer clear the stored list.
			Frames(2);

			Assert.Equal(new[] { "LevelComplete", "UseConsumable", "UpdateEquippedItems" }, CallsSince(received));
			Assert.Empty(StoredCalls());
			PlayerProgress stored = _server.GetProgress(PlayerId);
			// With no earlier gold, 0 on the server becomes 7, the same as on the device.
			Assert.Equal(before.GoldAmount + 7, stored.GoldAmount);
			Assert.Equal(DeviceProgress.GoldAmount, stored.GoldAmount);
			Assert.Equal(before.LivesCount - 1, stored.LivesCount);
			Assert.Equal(DeviceProgress.LivesCount, stored.LivesCount);
			Assert.Equal(IngameCurrencyPurchase.Body_17, stored.CustomizeationShopItems.GetItem(ItemType.Body));
		}

		[Theory]
		[InlineData("UseServerProgress", 500)]
		[InlineData("UseDeviceProgress", 0)]
		public void J47_DifferingServerProgressOpensTheDialogAndTheChosenSideIsKeptOnBoth(string button, int keptGold)
		{
			StartToMap();
			var other = new PlayerProgress();
			other.OnDeserialized();
			other.GoldAmount = 500;
			// Set before the 1.5 s wait, so the first synchronization finds the server's 500 gold
			// against the device's 0.
			_server.SetProgress(PlayerId, other);
			Run("wait 1.5");
			Assert.NotNull(GameHost.FindActive(button));
			Assert.Equal(0, DeviceProgress.GoldAmount);

			Run("click " + button, "wait 0.5");

			Assert.Null(GameHost.FindActive(button));
			// UseServerProgress leaves 500 on both sides, UseDeviceProgress leaves 0.
			Assert.Equal(keptGold, DeviceProgress.GoldAmount);
			Assert.Equal(keptGold, _server.GetProgress(PlayerId).GoldAmount);
			Assert.NotEqual(MainMenuController.MainMenuState.SynchronizationDialog, MainMenuController.Instance.MenuState);
		}

		[Fact]
		public void StoredCallsStayInPlayerPrefsWhileTheServerIsDownAndGoOutOnceWhenItIsBack()
		{
			// Given this state file, the restarted server starts again from the progress saved
			// before it stopped.
			string stateFile = Path.Combine(Application.persistentDataPath, "GameServer.json");
			_server.Stop();
			_server = Server.Start(Server.DefaultPort, stateFile);
			Boot();
			_server.Stop();

			CompleteLevel(3);
			LiveController.Instance.OnLiveLost();
			Frames(2);
			Equip(ItemType.Body, IngameCurrencyPurchase.Body_17);
			Frames(2);
			List<RpcCall> stored = StoredCalls();
			// The equip made while the server is down is not among the stored calls.
			Assert.Equal(new[] { "LevelComplete", "UseConsumable" }, stored.Select(c => c.FunctionName));

			_server = Server.Start(Server.DefaultPort, stateFile);
			InGameData.Instance.SyncProgress();
			Run("wait 0.5");

			Assert.Empty(StoredCalls());
			// Each stored call, matched by ID, reaches the server exactly once, so the resend
			// sends nothing twice.
			Assert.All(stored, call => Assert.Single(_server.ReceivedCalls(), c => c.ID == call.ID));
			PlayerProgress kept = _server.GetProgress(PlayerId);
			Assert.Equal(DeviceProgress.GoldAmount, kept.GoldAmount);
			Assert.Equal(DeviceProgress.LivesCount, kept.LivesCount);
			Assert.Equal(IngameCurrencyPurchase.Body_17, kept.CustomizeationShopItems.GetItem(ItemType.Body));
		}

		[Fact]
		public void FailedBatchCallsEveryCallbackWithFalse()
		{
			Boot();
			_server.Stop();
			var results = new List<bool>();

			ServerController.Instance.TestConnection(results.Add);
			// Maps the pair to one flag: false only when not connected and no progress came back.
			ServerController.Instance.GetActiveServerProgress((connected, progress) => results.Add(connected || progress != null));
			Frames(2);

			Assert.Equal(new[] { false, false }, results);
		}

		[Fact]
		public void CallTheServerLeavesUnansweredReportsFalseInAnAnsweredBatch()
		{
			Boot();
			var results = new Dictionary<string, bool>();
			// A separate client, so both calls, one the server does not know, go out in a single
			// batch.
			var client = new RpcClient(ServerController.LocalServerUrl);

			client.AddRpcCall("TestConnection", false, null, (connected, result) => results["TestConnection"] = connected);
			client.AddRpcCall("NoSuchCall", false, null, (connected, result) => results["NoSuchCall"] = connected);
			client.FlushRpcBuffer();
			Frames(2);

			Assert.True(results["TestConnection"]);
			Assert.False(results["NoSuchCall"]);
		}

		[Fact]
		public void ServerClockOffsetIsKept()
		{
			TimeSpan ahead = TimeSpan.FromHours(3);
			// The server reports a time three hours ahead of this machine.
			_server.UtcClock = () => DateTime.UtcNow + ahead;
			Boot();

			TimeSpan offset = EncryptedPlayerPrefs.GetObject<TimeSpan>("TimeManager.UnbiasedTimeOffset");
			// A minute of tolerance on each side allows for the time the exchange takes.
			Assert.InRange(offset, ahead - TimeSpan.FromMinutes(1), ahead + TimeSpan.FromMinutes(1));
			Assert.InRange(TimeUtility.UtcNow - DateTime.UtcNow, ahead - TimeSpan.FromMinutes(1), ahead + TimeSpan.FromMinutes(1));
		}
	}
}
