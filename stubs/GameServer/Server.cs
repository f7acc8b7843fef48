// Stand-in for the game's server: listens on the game's Local server address
// (ServerController.LocalServerUrl, http://localhost:7483/, and 127.0.0.1 on the same port), reads
// each POSTed RpcMessage with the game's codec and answers its calls (Calls). One request is handled
// at a time, on a background thread. Tests start it in-process: Server.Start(), then Stop().
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UniversalLib;
using UniversalLib.Messages;

namespace GameServer
{
	public sealed class Server : IDisposable
	{
		public const int DefaultPort = 7483;

		private readonly HttpListener _listener = new HttpListener();
		private readonly Thread _thread;
		private readonly string _stateFile;
		private readonly Calls _calls;
		private readonly object _lock = new object();
		private readonly System.Collections.Generic.List<RpcCall> _received = new System.Collections.Generic.List<RpcCall>();
		private volatile bool _stopped;

		private Server(int port, string stateFile)
		{
			Port = port;
			_stateFile = stateFile;
			State = ServerState.Load(stateFile);
			AdInterval = 1;
			UtcClock = () => DateTime.UtcNow;
			_calls = new Calls(this);

			_listener.Prefixes.Add("http://localhost:" + port + "/");
			_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			_listener.Start();
			_thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
			_thread.Start();
		}

		// Throws when the port is taken.
		public static Server Start(int port = DefaultPort, string stateFile = null)
		{
			return new Server(port, stateFile);
		}

		public int Port { get; private set; }

		public string Url
		{
			get { return "http://localhost:" + Port + "/"; }
		}

		// The server's clock (UTC); tests may set it apart from the device's.
		public Func<DateTime> UtcClock { get; set; }

		// GetAdInterval's answer; 1 unless set, the interval the game falls back to without a server.
		public int AdInterval { get; set; }

		internal ServerState State { get; private set; }

		internal DateTime UtcNow
		{
			get { return UtcClock(); }
		}

		// Every call received so far, in order, resent ones included.
		public RpcCall[] ReceivedCalls()
		{
			lock (_lock)
			{
				return _received.ToArray();
			}
		}

		// A copy of the progress stored for the player holding this id (a device, Facebook, Google
		// Play or Game Center id); null when none.
		public PlayerProgress GetProgress(string playerId)
		{
			lock (_lock)
			{
				Player player = FindPlayer(playerId);
				return player == null || player.Progress == null ? null : Copy(player.Progress);
			}
		}

		// Stores progress for the player holding this id (a new player with this device id when none
		// does), as another device would: no device holds it yet, so each is offered it on its next sync.
		public void SetProgress(string playerId, PlayerProgress progress)
		{
			lock (_lock)
			{
				Player player = FindPlayer(playerId);
				if (player == null)
				{
					player = State.Resolve(new RpcMessage { DeviceId = playerId });
				}
				player.Progress = progress == null ? null : Copy(progress);
				player.Revision++;
				Save();
			}
		}

		public void Stop()
		{
			if (_stopped)
			{
				return;
			}
			_stopped = true;
			_listener.Close();
			_thread.Join();
		}

		public void Dispose()
		{
			Stop();
		}

		// The server's own lines go to standard output, not through the stand-in engine's Debug, whose
		// log event belongs to the game's thread.
		internal static void Log(string line)
		{
			Console.WriteLine("GameServer: " + line);
		}

		private Player FindPlayer(string playerId)
		{
			return new[] { ServerState.DevicePrefix, ServerState.FacebookPrefix, ServerState.GooglePlayPrefix, ServerState.GameCenterPrefix }
				.Select(prefix => State.Find(prefix + playerId)).FirstOrDefault(p => p != null);
		}

		private static PlayerProgress Copy(PlayerProgress progress)
		{
			var copy = FatalFight.JsonSerializer.Instance.DeserializeText<PlayerProgress>(FatalFight.JsonSerializer.Instance.SerializeText(progress));
			copy.OnDeserialized();
			return copy;
		}

		private void Listen()
		{
			while (!_stopped)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception) when (_stopped)
				{
					return;
				}
				catch (HttpListenerException e)
				{
					Log(e.Message);
					continue;
				}

				try
				{
					Handle(context);
				}
				catch (Exception e)
				{
					Log("request failed: " + e.Message);
					try
					{
						context.Response.Abort();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		// A body that is not a message encrypted under the client's key gets 400 with no body, which
		// RpcClient reads as a failed batch.
		private void Handle(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			response.KeepAlive = false;
			if (context.Request.HttpMethod != "POST")
			{
				Reply(response, 405, new byte[0]);
				return;
			}

			byte[] body;
			using (var stream = new MemoryStream())
			{
				context.Request.InputStream.CopyTo(stream);
				body = stream.ToArray();
			}

			RpcMessage message;
			try
			{
				message = RpcCodec.Decode(body);
			}
			catch (Exception e)
			{
				Log("cannot read the request: " + e.Message);
				Reply(response, 400, new byte[0]);
				return;
			}

			byte[] answer;
			lock (_lock)
			{
				_received.AddRange(message.RpcCalls.Where(c => c != null));
				answer = RpcCodec.Encode(_calls.Answer(message));
				Save();
			}
			response.ContentType = "application/octet-stream";
			Reply(response, 200, answer);
		}

		private static void Reply(HttpListenerResponse response, int status, byte[] body)
		{
			response.StatusCode = status;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.OutputStream.Close();
		}

		private void Save()
		{
			if (_stateFile != null)
			{
				State.Save(_stateFile);
			}
		}
	}
}
