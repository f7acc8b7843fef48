// Stand-in for the game's server: everything it keeps, in memory, optionally saved to a JSON file
// (written with the game's own serializer) after each request.
using System;
using System.Collections.Generic;
using System.IO;
using UniversalLib.Messages;

namespace GameServer
{
	public class ServerState
	{
		public const string DevicePrefix = "device:";
		public const string FacebookPrefix = "facebook:";
		public const string GooglePlayPrefix = "googleplay:";
		public const string GameCenterPrefix = "gamecenter:";

		public List<Player> Players = new List<Player>();

		// Ids of calls (and of the purchases and uses they carry) already applied, so a call the
		// device sends again until it is answered takes effect once.
		public HashSet<string> HandledIds = new HashSet<string>();

		[NonSerialized]
		private Dictionary<string, Player> _byId;

		public Player Find(string id)
		{
			Player player;
			return id != null && Index.TryGetValue(id, out player) ? player : null;
		}

		// The message's player: by Facebook id, then Google Play id, then device id; a new one when
		// none is known. Ids of the message that no other player holds are added to it.
		public Player Resolve(RpcMessage message)
		{
			var ids = new List<string>();
			if (!string.IsNullOrEmpty(message.FacebookId))
			{
				ids.Add(FacebookPrefix + message.FacebookId);
			}
			if (!string.IsNullOrEmpty(message.GoogleId))
			{
				ids.Add(GooglePlayPrefix + message.GoogleId);
			}
			if (!string.IsNullOrEmpty(message.DeviceId))
			{
				ids.Add(DevicePrefix + message.DeviceId);
			}
			if (ids.Count == 0)
			{
				throw new InvalidOperationException("The message names no player");
			}

			Player player = null;
			foreach (string id in ids)
			{
				player = player ?? Find(id);
			}
			if (player == null)
			{
				player = new Player();
				Players.Add(player);
			}
			foreach (string id in ids)
			{
				Attach(player, id);
			}
			return player;
		}

		// Gives the id to the player unless another player holds it already.
		public void Attach(Player player, string id)
		{
			if (Find(id) == null)
			{
				player.Ids.Add(id);
				Index[id] = player;
			}
		}

		private Dictionary<string, Player> Index
		{
			get
			{
				if (_byId == null)
				{
					_byId = new Dictionary<string, Player>();
					foreach (Player player in Players)
					{
						foreach (string id in player.Ids)
						{
							_byId[id] = player;
						}
					}
				}
				return _byId;
			}
		}

		public static ServerState Load(string file)
		{
			if (file == null || !File.Exists(file))
			{
				return new ServerState();
			}
			return FatalFight.JsonSerializer.Instance.DeserializeText<ServerState>(File.ReadAllText(file)) ?? new ServerState();
		}

		public void Save(string file)
		{
			string temp = file + ".tmp";
			File.WriteAllText(temp, FatalFight.JsonSerializer.Instance.SerializeText(this));
			File.Move(temp, file, true);
		}
	}
}
