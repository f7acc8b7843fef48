// Stand-in for Unity's UnityEngine.WWW: a web request that a coroutine can yield. There is no network
// here except this machine: a request to a loopback host (localhost, 127.0.0.1, ::1; the game server's
// stand-in) is sent over HTTP and follows no redirect; any other request fails with the error "no
// network". Either way it is done one frame after it was made (the loop waits for a loopback answer
// then, so runs repeat).
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private class Response
		{
			public byte[] Bytes;
			public string Error;
		}

		private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);
		private static HttpClient _client;

		private readonly int _frame;
		private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		private readonly Task<Response> _request;
		private bool _done;
		private byte[] _bytes = new byte[0];
		private string _error;
		private Texture2D _texture;

		public WWW(string url) : this(url, null, false)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, true)
		{
		}

		private WWW(string url, byte[] postData, bool post)
		{
			_frame = Time.frameCount;
			if (IsLoopback(url))
			{
				_request = Send(url, post ? postData ?? new byte[0] : null, _cancel.Token);
			}
		}

		private static HttpClient Client
		{
			get
			{
				return _client ?? (_client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = false }) { Timeout = Timeout });
			}
		}

		private static bool IsLoopback(string url)
		{
			Uri uri;
			if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
			{
				return false;
			}
			IPAddress address;
			return uri.IsLoopback || (IPAddress.TryParse(uri.DnsSafeHost, out address) && IPAddress.IsLoopback(address));
		}

		private static async Task<Response> Send(string url, byte[] postData, CancellationToken cancel)
		{
			try
			{
				using (var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url))
				{
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					using (var response = await Client.SendAsync(request, cancel).ConfigureAwait(false))
					{
						var bytes = await response.Content.ReadAsByteArrayAsync(cancel).ConfigureAwait(false);
						string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
						return new Response { Bytes = bytes, Error = error };
					}
				}
			}
			catch (HttpRequestException)
			{
				return new Response { Error = "Cannot connect to destination host" };
			}
			catch (OperationCanceledException)
			{
				return new Response { Error = cancel.IsCancellationRequested ? "Request aborted" : "Request timeout" };
			}
		}

		// Takes the answer once a frame has passed since the request was made.
		private void Finish()
		{
			if (_done || Time.frameCount <= _frame)
			{
				return;
			}
			_done = true;
			if (_request == null)
			{
				_error = "no network";
				return;
			}
			var response = _request.GetAwaiter().GetResult();
			_bytes = response.Bytes ?? new byte[0];
			_error = response.Error;
		}

		public bool isDone
		{
			get
			{
				Finish();
				return _done;
			}
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		// Null while the request runs and when it succeeded.
		public string error
		{
			get
			{
				Finish();
				return _error;
			}
		}

		public byte[] bytes
		{
			get
			{
				Finish();
				return _bytes;
			}
		}

		// The downloaded image as a blank texture of its size (a PNG's; 8x8 for other data); null while
		// the request runs or when it failed.
		public Texture2D texture
		{
			get
			{
				Finish();
				if (!_done || _error != null)
				{
					return null;
				}
				if (_texture == null)
				{
					bool png = _bytes.Length >= 24 && _bytes[0] == 0x89 && _bytes[1] == (byte)'P' && _bytes[2] == (byte)'N' && _bytes[3] == (byte)'G';
					_texture = png ? new Texture2D(ReadBigEndian(16), ReadBigEndian(20)) : new Texture2D(8, 8);
				}
				return _texture;
			}
		}

		private int ReadBigEndian(int offset)
		{
			return (_bytes[offset] << 24) | (_bytes[offset + 1] << 16) | (_bytes[offset + 2] << 8) | _bytes[offset + 3];
		}

		public void Dispose()
		{
			if (!_done)
			{
				_cancel.Cancel();
			}
		}
	}
}
