// Stand-in for the game's server: what it keeps for one player. A player is known by any of its ids
// ("device:", "facebook:", "googleplay:", "gamecenter:" and the id the game sent), so a device that
// signs in to a social network keeps its record, and a second device signed in to the same network
// finds it.
using System;
using System.Collections.Generic;
using UniversalLib;

namespace GameServer
{
	public class Player
	{
		public class LevelScore
		{
			public long Best;
			public long TodayBest;
			public DateTime Day;
		}

		public class RealPurchase
		{
			public ProductType ProductType;
			public IngameCurrencyPurchase Purchase;
			public Product[] Products;
			public string OrderId;
			public string Json;
			public string Signature;
			public DateTime TimeUtc;
		}

		public class Feedback
		{
			public string Subject;
			public string Body;
			public DateTime TimeUtc;
		}

		public List<string> Ids = new List<string>();

		public string FacebookName;
		public string FacebookPictureUrl;
		public string GooglePlayName;
		public string GameCenterName;
		public string OneSignalId;

		// Null until a device sends its progress.
		public PlayerProgress Progress;

		// Raised by every change to Progress. A device whose entry equals it holds the same progress
		// as the server: it sent or took the stored one, and changed it since only by calls it sent.
		public long Revision;
		public Dictionary<string, long> DeviceRevisions = new Dictionary<string, long>();

		// The achievements file (XML) as merged from every device.
		public string Achievements;

		public List<string> FacebookFriends = new List<string>();
		public List<string> AwardedFriends = new List<string>();
		// Awarded friends whose gold the device has not taken yet.
		public List<string> UntakenFriends = new List<string>();
		public Dictionary<int, LevelScore> Scores = new Dictionary<int, LevelScore>();
		public List<RealPurchase> RealPurchases = new List<RealPurchase>();
		public List<Feedback> Feedbacks = new List<Feedback>();

		public string Name
		{
			get
			{
				return FacebookName ?? GooglePlayName ?? GameCenterName ?? IdValue(Ids.Count > 0 ? Ids[0] : "");
			}
		}

		public bool IsInSync(string deviceId)
		{
			long revision;
			return DeviceRevisions.TryGetValue(deviceId, out revision) && revision == Revision;
		}

		// A change the device made itself (and made on its own copy too): it stays in sync if it was.
		public void ChangedBy(string deviceId)
		{
			bool inSync = IsInSync(deviceId);
			Revision++;
			if (inSync)
			{
				DeviceRevisions[deviceId] = Revision;
			}
		}

		// The device now holds exactly the stored progress.
		public void SyncedWith(string deviceId)
		{
			DeviceRevisions[deviceId] = Revision;
		}

		private static string IdValue(string id)
		{
			int colon = id.IndexOf(':');
			return colon < 0 ? id : id.Substring(colon + 1);
		}
	}
}
