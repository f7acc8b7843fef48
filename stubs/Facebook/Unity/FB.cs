// Stand-in for the Facebook SDK's Facebook.Unity.FB: no network. As the SDK does, every call answers on
// a later frame. Login signs in one local user with a local token (unless a test has the user turn it
// down); Graph API calls answer with what this run gave the stand-in (the user's profile, the friends
// a test added, the scores posted); shares, photo uploads and app requests succeed and are kept.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		private const string LocalUserId = "100000000000001";
		private const string LocalUserName = "Player";
		private const string LocalToken = "local-facebook-access-token";

		private class Friend
		{
			public string Id;
			public string FirstName;
			public string PictureUrl;
			public bool Installed;
		}

		// Score posted through "/me/scores", by user id.
		private static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
		private static readonly List<Friend> Friends = new List<Friend>();
		private static readonly List<string> PostList = new List<string>();
		private static readonly List<string> RequestList = new List<string>();
		private static int _lastObjectId;

		// Host/test hook: the user turns the login dialog down.
		public static bool DeclineLogin { get; set; }

		// Host/test read-outs: the links shared and the Graph paths posted to, in order; the ids that
		// app requests went to.
		public static IReadOnlyList<string> Posts
		{
			get { return PostList; }
		}

		public static IReadOnlyList<string> RequestedIds
		{
			get { return RequestList; }
		}

		// Host/test hook: a friend of the local user (again to change one), who plays the game when
		// installed.
		public static void AddFriend(string id, string firstName, string pictureUrl, bool installed)
		{
			Friends.RemoveAll(f => f.Id == id);
			Friends.Add(new Friend { Id = id, FirstName = firstName, PictureUrl = pictureUrl ?? "", Installed = installed });
		}

		public static string AppId
		{
			get { return "100000000000000"; }
		}

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get
			{
				var token = AccessToken.CurrentAccessToken;
				return token != null && token.ExpirationTime > DateTime.UtcNow;
			}
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			Later(() =>
			{
				IsInitialized = true;
				if (onInitComplete != null)
				{
					onInitComplete();
				}
			});
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (DeclineLogin)
			{
				Answer(callback, new Result(new JObject { { "cancelled", true } }.ToString(Formatting.None)));
				return;
			}
			var granted = permissions == null ? new List<string>() : permissions.ToList();
			var token = new AccessToken(LocalToken, LocalUserId, DateTime.UtcNow.AddDays(60), granted);
			AccessToken.CurrentAccessToken = token;
			var raw = new JObject
			{
				{ "access_token", token.TokenString },
				{ "user_id", token.UserId },
				{ "expiration_timestamp", ((long)(token.ExpirationTime - new DateTime(1970, 1, 1)).TotalSeconds).ToString(CultureInfo.InvariantCulture) },
				{ "permissions", string.Join(",", granted) },
				{ "granted_permissions", new JArray(granted) },
				{ "declined_permissions", new JArray() }
			};
			Answer(callback, new Result(raw.ToString(Formatting.None)));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null,
			IDictionary<string, string> formData = null)
		{
			Answer(callback, Graph(query, method, formData));
		}

		// The upload overload. It is generic so that a null form argument binds to the dictionary
		// overload alone, as the game's calls need.
		public static void API<TForm>(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, TForm formData)
			where TForm : WWWForm
		{
			Answer(callback, Graph(query, method, new Dictionary<string, string>()));
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null,
			FacebookDelegate<IShareResult> callback = null)
		{
			PostList.Add(contentURL == null ? "" : contentURL.OriginalString);
			Answer(callback, new Result(new JObject { { "postId", LocalUserId + "_" + NextObjectId() } }.ToString(Formatting.None)));
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
			IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
		{
			RequestList.AddRange(to ?? new string[0]);
			var raw = new JObject
			{
				{ "request", NextObjectId() },
				{ "to", new JArray(to == null ? new string[0] : to.ToArray()) }
			};
			Answer(callback, new Result(raw.ToString(Formatting.None)));
		}

		private static readonly List<string> AppEvents = new List<string>();

		// Test read-out: the app events logged in this run.
		public static IReadOnlyList<string> LoggedAppEvents
		{
			get { return AppEvents; }
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			AppEvents.Add(logEvent);
		}

		public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
		{
			Answer(callback, new Result(new JObject { { "url", string.Empty } }.ToString(Formatting.None)));
		}

		public static class Mobile
		{
			public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
			{
				Answer(callback, new Result(new JObject().ToString(Formatting.None)));
			}
		}

		private static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
		{
			if (callback != null)
			{
				Later(() => callback(result));
			}
		}

		// Runs the answer at the start of the next frame; an exception in it is logged, as Unity does.
		private static void Later(Action answer)
		{
			Action once = null;
			once = () =>
			{
				EngineLoop.FrameStarted -= once;
				try
				{
					answer();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			};
			EngineLoop.FrameStarted += once;
		}

		private static string NextObjectId()
		{
			return (++_lastObjectId).ToString(CultureInfo.InvariantCulture);
		}

		private static Result Graph(string query, HttpMethod method, IDictionary<string, string> formData)
		{
			if (!IsLoggedIn)
			{
				var error = "An active access token must be used to query information about the current user.";
				var raw = new JObject { { "error", new JObject { { "message", error }, { "type", "OAuthException" }, { "code", 2500 } } } };
				return new Result(raw.ToString(Formatting.None), error);
			}

			var path = query.TrimStart('/');
			int queryStart = path.IndexOf('?');
			if (queryStart >= 0)
			{
				path = path.Substring(0, queryStart);
			}

			JObject answer;
			if (method == HttpMethod.POST)
			{
				string score;
				if (path == "me/scores" && formData != null && formData.TryGetValue("score", out score))
				{
					Scores[LocalUserId] = long.Parse(score, CultureInfo.InvariantCulture);
					answer = new JObject { { "success", true } };
				}
				else
				{
					PostList.Add(path);
					answer = new JObject { { "id", NextObjectId() } };
				}
			}
			else if (path == "me")
			{
				answer = new JObject
				{
					{ "id", LocalUserId },
					{ "first_name", LocalUserName },
					{ "picture", new JObject { { "data", new JObject { { "is_silhouette", true } } } } }
				};
			}
			else if (path == AppId + "/scores")
			{
				var entries = Scores.Select(s => new JObject
				{
					{ "score", s.Value },
					{ "user", new JObject { { "id", s.Key }, { "name", LocalUserName } } }
				});
				answer = new JObject { { "data", new JArray(entries) } };
			}
			else if (path == "me/friends" || path == "me/invitable_friends")
			{
				var entries = Friends.Where(f => f.Installed == (path == "me/friends")).Select(f => new JObject
				{
					{ "id", f.Id },
					{ "first_name", f.FirstName },
					{ "installed", f.Installed },
					{ "picture", new JObject { { "data", new JObject { { "url", f.PictureUrl } } } } }
				});
				answer = new JObject { { "data", new JArray(entries) } };
			}
			else
			{
				answer = new JObject { { "data", new JArray() } };
			}
			return new Result(answer.ToString(Formatting.None));
		}
	}
}
