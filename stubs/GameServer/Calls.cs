// Stand-in for the game's server: the remote calls that ServerController sends, each answered with
// what its callback reads, from what the players told the server before. Integers and enums in the
// arguments arrive as long (JSON); classes, arrays and dictionaries arrive as their own types.
using System;
using System.Collections.Generic;
using System.Linq;
using UniversalLib;
using UniversalLib.Messages;

namespace GameServer
{
	public class Calls
	{
		// InvitedFriendsDialog: "invite_friends" promises this much gold a friend.
		public const int GoldPerInvitedFriend = 10;
		// InGameData.RateGame: the gold the first rating gives.
		public const int RateGameGold = 25;
		// Rows sent above and below the player's own on each leaderboard.
		public const int NearerRows = 5;

		private delegate object Handler(Request request, object[] args);

		private class Request
		{
			public Player Player;
			public string DeviceId;
		}

		private readonly Server _server;
		private readonly Dictionary<string, Handler> _handlers;
		// Calls that change what the server keeps: each one takes effect once, however often it is sent.
		private readonly HashSet<string> _changingCalls = new HashSet<string>
		{
			"LevelComplete", "UseConsumable", "UnlockCustomizationItem", "Purchase", "PurchasePackForInGameCurrency",
			"RegisterRealPurchase", "RegisterRealPackPurchase", "SetLeaderboardScore", "SetFacebookData",
			"SetGooglePlayData", "SetGameCenterData", "RateGame", "SendFeedback", "ResetProgress"
		};

		public Calls(Server server)
		{
			_server = server;
			_handlers = new Dictionary<string, Handler>
			{
				{ "TestConnection", TestConnection },
				{ "GetUtcTimeTicks", GetUtcTimeTicks },
				{ "GetAdInterval", GetAdInterval },
				{ "SyncPlayerProgress", SyncPlayerProgress },
				{ "GetActiveServerProgress", GetActiveServerProgress },
				{ "LevelComplete", LevelComplete },
				{ "UseConsumable", UseConsumable },
				{ "UpdateEquippedItems", UpdateEquippedItems },
				{ "UnlockCustomizationItem", UnlockCustomizationItem },
				{ "Purchase", Purchase },
				{ "PurchasePackForInGameCurrency", PurchasePackForInGameCurrency },
				{ "RegisterRealPurchase", RegisterRealPurchase },
				{ "RegisterRealPackPurchase", RegisterRealPurchase },
				{ "SyncAchievements", SyncAchievements },
				{ "SetLeaderboardScore", SetLeaderboardScore },
				{ "GetLeaderboardData", GetLeaderboardData },
				{ "GetFriendProgress", GetFriendProgress },
				{ "SetFacebookData", SetFacebookData },
				{ "SetGooglePlayData", SetGooglePlayData },
				{ "SetGameCenterData", SetGameCenterData },
				{ "FBFriendToAward", FBFriendToAward },
				{ "RateGame", RateGame },
				{ "SetOneSignalID", SetOneSignalID },
				{ "SendFeedback", SendFeedback },
				{ "ResetProgress", ResetProgress }
			};
		}

		private ServerState State
		{
			get { return _server.State; }
		}

		// The answer to every call the message holds, in order. A call that is unknown or fails gets
		// no response, which RpcClient reports to its callback as a failure.
		public RpcMessage Answer(RpcMessage message)
		{
			var answer = new RpcMessage
			{
				CurrentTimeUtc = _server.UtcNow,
				CurrentLocalTime = _server.UtcNow.ToLocalTime(),
				DeviceId = message.DeviceId,
				GoogleId = message.GoogleId,
				FacebookId = message.FacebookId,
				BundleVersion = message.BundleVersion,
				DevicePlatform = message.DevicePlatform
			};

			Request request = null;
			foreach (RpcCall call in message.RpcCalls ?? new List<RpcCall>())
			{
				Handler handler;
				if (call == null || call.FunctionName == null || !_handlers.TryGetValue(call.FunctionName, out handler))
				{
					Server.Log("unknown call " + (call == null ? "null" : call.FunctionName));
					continue;
				}

				try
				{
					request = request ?? new Request { Player = State.Resolve(message), DeviceId = message.DeviceId ?? "" };
					object result;
					if (_changingCalls.Contains(call.FunctionName) && State.HandledIds.Contains(call.ID))
					{
						result = true;
					}
					else
					{
						result = handler(request, call.Args ?? new object[0]);
						if (_changingCalls.Contains(call.FunctionName))
						{
							State.HandledIds.Add(call.ID);
						}
					}
					answer.RpcResponses.Add(new RpcMessage.RpcResponse { CallID = call.ID, Result = new RpcMessage.CallResult { Arg = result } });
				}
				catch (Exception e)
				{
					Server.Log("call " + call.FunctionName + " failed: " + e.Message);
				}
			}
			return answer;
		}

		#region Connection and clock

		private object TestConnection(Request request, object[] args)
		{
			return true;
		}

		private object GetUtcTimeTicks(Request request, object[] args)
		{
			return _server.UtcNow.Ticks;
		}

		// ServerController unboxes it as an int.
		private object GetAdInterval(Request request, object[] args)
		{
			return _server.AdInterval;
		}

		#endregion

		#region Progress

		// The stored progress when the device does not hold it already (it never synced, or the
		// progress changed elsewhere since); null when there is none or the device holds it.
		private object GetActiveServerProgress(Request request, object[] args)
		{
			Player player = request.Player;
			return player.Progress != null && !player.IsInSync(request.DeviceId) ? player.Progress : null;
		}

		// Answers the progress both sides keep from now on. UseNewerProgress keeps the server's (the
		// player chose it in SynchronizationDialog), UseBackupProgress the device's. With
		// DoNotMakeActionInDialog (no dialog was shown) the device's is kept only where nothing differs
		// that the device has not seen: no progress stored yet, or the device in sync and losing no
		// level; otherwise nothing changes, the answer is null and the next sync shows the dialog.
		private object SyncPlayerProgress(Request request, object[] args)
		{
			var sent = (PlayerProgress)args[0];
			var handling = (ProgressHandling)Convert.ToInt32(args[1]);
			if (sent == null)
			{
				throw new ArgumentException("no progress sent");
			}
			sent.OnDeserialized();
			sent.TryDecryptConsumables();

			Player player = request.Player;
			switch (handling)
			{
				case ProgressHandling.UseBackupProgress:
					Store(request, sent);
					return player.Progress;

				case ProgressHandling.UseNewerProgress:
					if (player.Progress == null)
					{
						Store(request, sent);
					}
					player.SyncedWith(request.DeviceId);
					return player.Progress;

				default:
					if (player.Progress == null
						|| (player.IsInSync(request.DeviceId) && sent.Progress.Count >= player.Progress.Progress.Count))
					{
						Store(request, sent);
						return player.Progress;
					}
					player.DeviceRevisions.Remove(request.DeviceId);
					return null;
			}
		}

		private void Store(Request request, PlayerProgress progress)
		{
			Player player = request.Player;
			if (player.Progress != null && progress.GoldAmount >= player.Progress.GoldAmount + player.UntakenFriends.Count * GoldPerInvitedFriend)
			{
				player.UntakenFriends.Clear();
			}
			if (player.Progress == null || Text(player.Progress) != Text(progress))
			{
				player.Progress = progress;
				player.Revision++;
			}
			player.SyncedWith(request.DeviceId);
		}

		private static string Text(PlayerProgress progress)
		{
			return FatalFight.JsonSerializer.Instance.SerializeText(progress);
		}

		// The calls below change the stored progress the way the device changed its own, and answer
		// whether it changed (true again for a call sent again). Before any progress is stored there
		// is nothing to change: the device's first sync brings it all.
		private bool Change(Request request, Action<PlayerProgress> change)
		{
			if (request.Player.Progress == null)
			{
				return false;
			}
			change(request.Player.Progress);
			request.Player.ChangedBy(request.DeviceId);
			return true;
		}

		private bool FirstTime(string id)
		{
			return string.IsNullOrEmpty(id) || State.HandledIds.Add(id);
		}

		private object LevelComplete(Request request, object[] args)
		{
			var data = (ProgressMessage.LevelCompleteData)args[0];
			return Change(request, progress =>
			{
				foreach (ProgressMessage.ConsumableData earned in data.ConsumablesEarned ?? new ProgressMessage.ConsumableData[0])
				{
					progress.AddConsumable(earned.Type, earned.AddedAmount);
				}
			});
		}

		// One of the consumable is used (a life, a stamina point, a booster).
		private object UseConsumable(Request request, object[] args)
		{
			var used = (ProgressMessage.UsedConsumable)args[0];
			if (!FirstTime(used.Guid))
			{
				return true;
			}
			return Change(request, progress => progress.SetConsumable(used.Type, Math.Max(0, progress.GetConsumable(used.Type) - 1)));
		}

		private object UpdateEquippedItems(Request request, object[] args)
		{
			var equipped = (Dictionary<ItemType, IngameCurrencyPurchase>)args[0];
			var characterItems = (Dictionary<IngameCurrencyPurchase, Dictionary<ItemType, IngameCurrencyPurchase>>)args[1];
			var character = (IngameCurrencyPurchase)Convert.ToInt32(args[2]);
			return Change(request, progress =>
			{
				CustomizationShopItems items = progress.CustomizeationShopItems;
				if (characterItems != null)
				{
					items.EquipedCharacterItems = characterItems;
				}
				items.SetItem(ItemType.Character, character);
				if (equipped != null)
				{
					items.EquipedCharacterItems[character] = equipped;
				}
			});
		}

		private object UnlockCustomizationItem(Request request, object[] args)
		{
			var purchase = (IngameCurrencyPurchase)Convert.ToInt32(args[0]);
			return Change(request, progress => AddUnique(progress.CustomizeationShopItems.PurchasedItems, purchase));
		}

		// As ServerController.PurchaseForInGameCurrency did on the device: the price is paid (star
		// prices are a threshold), then the product is given, or the item is owned when it gives no
		// product. A real-money price is refused: that goes through the store and RegisterRealPurchase.
		private object Purchase(Request request, object[] args)
		{
			var purchase = (ProgressMessage.NonSyncedPurchase)args[0];
			if (IsRealMoney(purchase.Price))
			{
				return false;
			}
			if (!FirstTime(purchase.Guid))
			{
				return true;
			}
			return Change(request, progress =>
			{
				if (purchase.Product == null && progress.CustomizeationShopItems.PurchasedItems.Contains(purchase.Type))
				{
					return;
				}
				Pay(progress, purchase.Price);
				if (purchase.Product != null)
				{
					progress.AddConsumable(purchase.Product.Type, purchase.Product.Value);
				}
				else
				{
					AddUnique(progress.CustomizeationShopItems.PurchasedItems, purchase.Type);
				}
			});
		}

		// Sent as { type, price (null from ServerController), products, guid }: the products are given.
		private object PurchasePackForInGameCurrency(Request request, object[] args)
		{
			var price = args[1] as Price;
			var products = (Product[])args[2];
			if (IsRealMoney(price))
			{
				return false;
			}
			if (!FirstTime(args[3] as string))
			{
				return true;
			}
			return Change(request, progress =>
			{
				Pay(progress, price);
				Give(progress, products);
			});
		}

		private static bool IsRealMoney(Price price)
		{
			return price != null && price.Type == ConsumableType.RealMoney;
		}

		private static void Pay(PlayerProgress progress, Price price)
		{
			if (price != null && price.Type != ConsumableType.LegendaryCoin)
			{
				progress.AddConsumable(price.Type, -price.Value);
			}
		}

		private static void AddUnique(List<IngameCurrencyPurchase> items, IngameCurrencyPurchase item)
		{
			if (!items.Contains(item))
			{
				items.Add(item);
			}
		}

		private static void Give(PlayerProgress progress, IEnumerable<Product> products)
		{
			foreach (Product product in products ?? new Product[0])
			{
				if (product != null)
				{
					progress.AddConsumable(product.Type, product.Value);
				}
			}
		}

		// RegisterRealPurchase and RegisterRealPackPurchase: { productType, purchase, product or
		// products, orderId, json, signature }, sent after the device checked the receipt. The
		// receipt is checked again with the game's own check (CryptUtils); one that fails gives
		// nothing. A valid one is recorded once an order; the device gave itself what it bought
		// (MainShopDialog), and the server gives the same to the stored progress: the products sent,
		// or the item itself when there is none.
		private object RegisterRealPurchase(Request request, object[] args)
		{
			if (!CryptUtils.IsValidPurchase(args[4] as string, args[5] as string))
			{
				return false;
			}
			var productType = (ProductType)Convert.ToInt32(args[0]);
			var purchase = (IngameCurrencyPurchase)Convert.ToInt32(args[1]);
			Product[] products = args[2] is Product[] ? (Product[])args[2] : args[2] is Product ? new[] { (Product)args[2] } : null;
			var orderId = args[3] as string;
			if (!FirstTime(orderId == null ? null : "order:" + orderId))
			{
				return true;
			}

			request.Player.RealPurchases.Add(new Player.RealPurchase
			{
				ProductType = productType,
				Purchase = purchase,
				Products = products,
				OrderId = orderId,
				Json = args[4] as string,
				Signature = args[5] as string,
				TimeUtc = _server.UtcNow
			});
			Change(request, progress =>
			{
				if (products != null)
				{
					Give(progress, products);
				}
				else
				{
					AddUnique(progress.CustomizeationShopItems.PurchasedItems, purchase);
				}
			});
			return true;
		}

		// InGameData.RateGame: the first rating gives gold.
		private object RateGame(Request request, object[] args)
		{
			return Change(request, progress =>
			{
				if (!progress.GameRated)
				{
					progress.AddConsumable(ConsumableType.Gold, RateGameGold);
					progress.GameRated = true;
				}
			});
		}

		// The device starts again from nothing; so does the server, and the next sync stores the new start.
		private object ResetProgress(Request request, object[] args)
		{
			Player player = request.Player;
			player.Progress = null;
			player.Revision++;
			player.DeviceRevisions.Clear();
			return true;
		}

		#endregion

		#region Achievements

		// The device's achievements file, merged with what other devices sent; the device saves the answer.
		private object SyncAchievements(Request request, object[] args)
		{
			Player player = request.Player;
			player.Achievements = AchievementsMerge.Merge(player.Achievements, args.Length > 0 ? args[0] as string : null);
			return player.Achievements;
		}

		#endregion

		#region Leaderboards

		// { score, Facebook friends, level }: the best score on the level, all time and today.
		private object SetLeaderboardScore(Request request, object[] args)
		{
			long score = Convert.ToInt64(args[0]);
			SetFriends(request.Player, args[1]);
			int level = Convert.ToInt32(args[2]);

			Player.LevelScore entry;
			if (!request.Player.Scores.TryGetValue(level, out entry))
			{
				entry = new Player.LevelScore();
				request.Player.Scores[level] = entry;
			}
			DateTime today = Today;
			entry.Best = Math.Max(entry.Best, score);
			entry.TodayBest = entry.Day == today ? Math.Max(entry.TodayBest, score) : score;
			entry.Day = today;
			return true;
		}

		// { Facebook friends, level }: the player's row on each board and the rows around it.
		private object GetLeaderboardData(Request request, object[] args)
		{
			Player me = request.Player;
			SetFriends(me, args[0]);
			int level = Convert.ToInt32(args[1]);
			DateTime today = Today;

			var friends = new HashSet<Player>(me.FacebookFriends.Select(id => State.Find(ServerState.FacebookPrefix + id)).Where(p => p != null));
			friends.Add(me);

			var message = new LeaderboardDataMessage();
			AddBoard(message, LeaderboardType.AllTime, me, level, p => true, s => s.Best);
			AddBoard(message, LeaderboardType.Today, me, level, p => true, s => s.Day == today ? s.TodayBest : (long?)null);
			AddBoard(message, LeaderboardType.AllTimeFriends, me, level, friends.Contains, s => s.Best);
			return message;
		}

		private void AddBoard(LeaderboardDataMessage message, LeaderboardType type, Player me, int level,
			Func<Player, bool> onBoard, Func<Player.LevelScore, long?> scoreOf)
		{
			var rows = new List<KeyValuePair<Player, long>>();
			foreach (Player player in State.Players.Where(onBoard))
			{
				Player.LevelScore entry;
				long? score = player.Scores.TryGetValue(level, out entry) ? scoreOf(entry) : null;
				if (score != null)
				{
					rows.Add(new KeyValuePair<Player, long>(player, score.Value));
				}
			}
			// Stable: equal scores keep the order in which the players first came.
			rows = rows.OrderByDescending(r => r.Value).ToList();

			int myIndex = rows.FindIndex(r => r.Key == me);
			message.My[type] = Row(me, myIndex < 0 ? rows.Count : myIndex, myIndex < 0 ? 0 : rows[myIndex].Value);

			int center = myIndex < 0 ? rows.Count : myIndex;
			var nearer = new List<LeaderboardPlayerData>();
			for (int i = Math.Max(0, center - NearerRows); i < Math.Min(rows.Count, center + NearerRows + 1); i++)
			{
				if (i != myIndex)
				{
					nearer.Add(Row(rows[i].Key, i, rows[i].Value));
				}
			}
			message.LeaderbordNearer.Add(new KeyValuePair<LeaderboardType, List<LeaderboardPlayerData>>(type, nearer));
		}

		private static LeaderboardPlayerData Row(Player player, int index, long score)
		{
			return new LeaderboardPlayerData { Position = index + 1, Score = score, Name = player.Name, PictureURL = player.FacebookPictureUrl };
		}

		// A new day starts at the time of day the game's daily refills use.
		private DateTime Today
		{
			get { return (_server.UtcNow - PlayerProgressBase.NewDayUTCTime).Date; }
		}

		private static void SetFriends(Player player, object friends)
		{
			var ids = friends as string[];
			if (ids != null)
			{
				player.FacebookFriends = ids.Where(id => !string.IsNullOrEmpty(id)).Distinct().ToList();
			}
		}

		#endregion

		#region Social networks

		// For each level index, the pictures of the Facebook friends whose furthest level it is (the
		// highest index among their level results, as the map counts it).
		private object GetFriendProgress(Request request, object[] args)
		{
			var result = new Dictionary<int, List<string>>();
			foreach (string friendId in request.Player.FacebookFriends)
			{
				Player friend = State.Find(ServerState.FacebookPrefix + friendId);
				if (friend == null || friend == request.Player || friend.Progress == null || friend.FacebookPictureUrl == null)
				{
					continue;
				}
				int index = friend.Progress.Progress.Values.Where(l => l != null)
					.Select(l => LevelIndices.Of(l.LevelName)).DefaultIfEmpty(0).Max();
				if (index == 0)
				{
					continue;
				}
				List<string> pictures;
				if (!result.TryGetValue(index, out pictures))
				{
					pictures = new List<string>();
					result[index] = pictures;
				}
				pictures.Add(friend.FacebookPictureUrl);
			}
			return result.ToDictionary(kv => kv.Key, kv => kv.Value.ToArray());
		}

		private object SetFacebookData(Request request, object[] args)
		{
			var id = args[0] as string;
			if (!string.IsNullOrEmpty(id))
			{
				State.Attach(request.Player, ServerState.FacebookPrefix + id);
			}
			request.Player.FacebookName = args[1] as string;
			request.Player.FacebookPictureUrl = args[2] as string;
			return true;
		}

		private object SetGooglePlayData(Request request, object[] args)
		{
			var id = args[0] as string;
			if (!string.IsNullOrEmpty(id))
			{
				State.Attach(request.Player, ServerState.GooglePlayPrefix + id);
			}
			request.Player.GooglePlayName = args[1] as string;
			return true;
		}

		private object SetGameCenterData(Request request, object[] args)
		{
			var id = args[0] as string;
			if (!string.IsNullOrEmpty(id))
			{
				State.Attach(request.Player, ServerState.GameCenterPrefix + id);
			}
			request.Player.GameCenterName = args[1] as string;
			return true;
		}

		// { Facebook friends }: gold for each friend the player invited (PlayerProgress.
		// InvitedFacebookFriendsIds) who plays now, once a friend. The game asks at every Facebook
		// login too, but only InvitedFriendsDialog hands the gold over (the device adds it), so a
		// friend's gold is answered to every call until the device's progress holds it (Store).
		private object FBFriendToAward(Request request, object[] args)
		{
			Player me = request.Player;
			SetFriends(me, args.Length > 0 ? args[0] : null);

			var awards = new FriendAwards();
			if (me.Progress == null)
			{
				return awards;
			}
			foreach (string friendId in me.FacebookFriends)
			{
				Player friend = State.Find(ServerState.FacebookPrefix + friendId);
				if (friend == null || friend == me || me.AwardedFriends.Contains(friendId)
					|| !me.Progress.InvitedFacebookFriendsIds.Contains(friendId))
				{
					continue;
				}
				me.AwardedFriends.Add(friendId);
				me.UntakenFriends.Add(friendId);
			}
			awards.GoldReceived = me.UntakenFriends.Count * GoldPerInvitedFriend;
			awards.LastFriendIconsUrls = me.UntakenFriends.Select(id => State.Find(ServerState.FacebookPrefix + id).FacebookPictureUrl).ToArray();
			return awards;
		}

		private object SetOneSignalID(Request request, object[] args)
		{
			request.Player.OneSignalId = args[0] as string;
			return true;
		}

		private object SendFeedback(Request request, object[] args)
		{
			var feedback = new Player.Feedback { Subject = args[0] as string, Body = args[1] as string, TimeUtc = _server.UtcNow };
			request.Player.Feedbacks.Add(feedback);
			Server.Log("feedback from " + request.Player.Name + ": " + feedback.Subject);
			return true;
		}

		#endregion
	}
}
