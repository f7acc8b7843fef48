using System.Collections.Generic;
using System.Linq;
using GameServer;
using UniversalLib;

namespace Game.Tests
{
	// A menu test with the server's stand-in in-process: the player's progress on the device and on the
	// server, and the calls the server received.
	public abstract class ServerMenuTest : MenuTest
	{
		private readonly Server _server = Server.Start();

		public override void Dispose()
		{
			_server.Stop();
			base.Dispose();
		}

		// A returning player (level 1 won, unless other levels are given) with this wallet and these items.
		protected static void SavePlayer(int gold, int silver, IngameCurrencyPurchase[] owned = null, params (string, int)[] levels)
		{
			SaveReturningPlayer(levels.Length > 0 ? levels : new[] { ("ep1_level_1", 250) });
			var progress = new GameProgress();
			progress.LoadProgress();
			progress.PlayerProgress.GoldAmount = gold;
			progress.PlayerProgress.SilverAmount = silver;
			progress.PlayerProgress.CustomizeationShopItems.PurchasedItems.AddRange(owned ?? new IngameCurrencyPurchase[0]);
			progress.SaveProgress();
		}

		protected static PlayerProgress Progress
		{
			get { return InGameData.Instance.Progress.PlayerProgress; }
		}

		protected PlayerProgress ServerProgress
		{
			get { return _server.GetProgress(SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer.SocialNetworkId); }
		}

		protected int Calls(string function)
		{
			return CallArgs(function).Count();
		}

		protected IEnumerable<object[]> CallArgs(string function)
		{
			return _server.ReceivedCalls().Where(c => c.FunctionName == function).Select(c => c.Args);
		}
	}
}
