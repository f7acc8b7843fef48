/*
 * Implements the social network interface on the Facebook Unity SDK. It logs in with read
 * permissions and keeps the access token in encrypted player prefs, so a later start can restore
 * the session without the dialog. Login goes through InternalLogin into LoadPlayerData, which
 * builds the profile and chains into FillFriends and FillFriendsInvitable, which then reports the
 * LoggedIn state. Share and ask requests made while a login is running are queued in
 * _postLoginActions and started, one at a time, once the friend request has been sent.
 * StartLoginSequence chains login, profile loading and friend loading through one stored callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;
using FB = Facebook.Unity.FB;

public class FacebookNetwork : ISocialNetwork
{
	/// <summary>
	/// Built by LoadPlayerData from the /me response and cleared by Logout, so CurrentPlayer is
	/// null before the first profile load and after logout.
	/// </summary>
	private FacebookPlayerProfile _internalPlayer;

	/// <summary>
	/// True only when the session was rebuilt from a stored token, and FillFriends then skips the
	/// progress sync. InternalLogin resets it to false when an interactive login starts.
	/// </summary>
	private bool _loggedInWithAccessToken;

	private Action<SocilaNetworkCallbackParams> _loginCallbackWhileInit;

	private AskForKeyProfile _askForKeyProfile;

	private AskForLiveProfile _askForLiveProfile;

	private ShareProfile _shareProfile;

	private InviteFriendsProfile _inviteFriendsProfile;

	/// <summary>
	/// Key under which SaveAccessToken stores the token container; RestoreLoginState checks it at
	/// startup and Logout deletes it.
	/// </summary>
	private const string AccessTokenKey = "FacebookNetwork.AccessToken";
	/// <summary>
	/// Set by StartLoginSequence; each step of the sequence ends by forwarding its result through
	/// OnSequenceLoginCallback to this callback.
	/// </summary>
	private Action<SocilaNetworkCallbackParams> _sequenceLoginCallback;

	/// <summary>
	/// The PublishScores response handler reads this field rather than a captured parameter, so a
	/// response goes to whichever callback was stored most recently.
	/// </summary>
	private Action<SocilaNetworkCallbackParams> _publishScoresCallback;

	/// <summary>
	/// Queue of actions requested during a login. The head entry stays in the list while its action
	/// runs, and IteratePostLoginAction removes it only when that action reports back.
	/// </summary>
	private readonly LinkedList<PostLoginActionInfo> _postLoginActions = new LinkedList<PostLoginActionInfo>();

	/// <summary>
	/// Loads the config assets at construction, so the share and ask methods can check them without
	/// a separate setup call.
	/// </summary>
	public FacebookNetwork()
	{
		Init();
	}

	public IPlayerProfile CurrentPlayer
	{
		get { return _internalPlayer; }
	}

	public bool IsCanInviteFriends
	{
		get { return true; }
	}

	public bool IsCanSendToWall
	{
		get { return true; }
	}

	public bool IsHasLeaderBoard
	{
		get { return true; }
	}

	public bool IsCanGetScore
	{
		get { return false; }
	}

	public bool IsCanPostScore
	{
		get { return false; }
	}

	public string NetworkName
	{
		get { return "Facebook"; }
	}

	public bool StateRestored { get; private set; }

	public bool IsLoggedIn
	{
		get { return FB.IsLoggedIn; }
	}

	public bool IsInitialized
	{
		get { return FB.IsInitialized; }
	}

	public bool IsLoggingIn { get; private set; }

	public SocialNetworkManager.NetworkType NetworkType
	{
		get { return SocialNetworkManager.NetworkType.Facebook; }
	}

	public bool LoginAfterInit { get; private set; }

	/// <summary>
	/// Resources.Load returns null for a missing asset. PostToWall, AskForLive and AskForKeys check
	/// their profile for null or IsValid false before use and report an error instead.
	/// </summary>
	public void Init()
	{
		_askForKeyProfile = Resources.Load<AskForKeyProfile>("DesignData/SocialNetworkConfig/FacebookConfig/AskForKeyProfile");
		_askForLiveProfile = Resources.Load<AskForLiveProfile>("DesignData/SocialNetworkConfig/FacebookConfig/AskForLiveProfile");
		_shareProfile = Resources.Load<ShareProfile>("DesignData/SocialNetworkConfig/FacebookConfig/ShareProfile");
		_inviteFriendsProfile = Resources.Load<InviteFriendsProfile>("DesignData/SocialNetworkConfig/FacebookConfig/InviteFriendsProfile");
	}

	public void Login(Action<SocilaNetworkCallbackParams> callback)
	{
		// Already logged in: no dialog is shown. The profile and friends are only refreshed, and
		// the callback is passed on through LoadPlayerData.
		if (IsLoggedIn)
		{
			IsLoggingIn = false;

			FillPlayerData(callback);
			SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.Facebook, SocialNetworkManager.NetworkState.LoggedIn, null);
			return;
		}

		// Clears the stored instant-login flag; InternalLogin sets it back to true only after a
		// successful login.
		SpecialOfferController.Instance.IsOnResumeAllowedInSession = false;
		SocialNetworkManager.StoreFacebookInstantState(false);

		SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.Facebook, SocialNetworkManager.NetworkState.LoggingIn, null);

		// While this is true, PostToWall, AskForLive, AskForKeys and WhileLoggedIn queue their
		// work in _postLoginActions instead of starting a second login.
		IsLoggingIn = true;

		if (!IsInitialized)
		{
			// Without an InGameData instance there is nothing to host a coroutine, so login runs
			// straight from the init callback; otherwise it runs after a 0.1 second wait.
			FB.Init(() => {
                    if (InGameData.Instance == null)
					{
                        InternalLogin(callback);
					}
					else
					{
                        InGameData.Instance.StartCoroutine(WaitForLogin(0.1f, callback));
					}                    
				}, null);
		}
		else
		{
			InternalLogin(callback);
		}
	}

    private IEnumerator WaitForLogin(float delay, Action <SocilaNetworkCallbackParams> callback)
    {
        yield return new WaitForSeconds(delay);

        InternalLogin(callback);
    }

	/// <summary>
	/// The result handler clears IsLoggingIn first. It turns a missing session or an unparseable
	/// response into an error plus the LoggedOut state; otherwise it saves the token and loads the
	/// player data.
	/// </summary>
	private void InternalLogin(Action<SocilaNetworkCallbackParams> callback)
	{
		// This method is also reached from the init callback, so the SDK state is checked again
		// here before the login dialog is requested.
		if (!IsInitialized)
		{
			var callbackParams = new SocilaNetworkCallbackParams();
			callbackParams.Error = "Login Error";
			callbackParams.Message = "Cannot initialize Facebook";
			GameObjectUtility.SafeInvoke(callback, callbackParams);
			return;
		}

		_loggedInWithAccessToken = false;
		FB.LogInWithReadPermissions(new List<string> { "public_profile", "email", "user_friends" }, result =>
			{
				IsLoggingIn = false;
				var callbackParams = new SocilaNetworkCallbackParams();
				var data = Json.Deserialize(result.RawResult) as IDictionary;
				if (!FB.IsLoggedIn || data == null)
				{
					SocialNetworkManager.StoreFacebookInstantState(false);
					StateRestored = true;
					callbackParams.Error = "Login Error";
					callbackParams.Message = "Wrong incoming data";
					GameObjectUtility.SafeInvoke(callback, callbackParams);
					SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.Facebook, SocialNetworkManager.NetworkState.LoggedOut, null);
					return;
				}

				// A response that carries an error while a session exists still goes on to save
				// the token and load the player data below.
				if (result.Error != null)
				{
					callbackParams.Error = result.Error;
					callbackParams.Message = result.RawResult;
				}

				// The token is saved before the profile load, so RestoreLoginState can later
				// resume this session without the dialog.
				SaveAccessToken();
				SocialNetworkManager.StoreFacebookInstantState(true);
				FillPlayerData(callback);
			});
	}

	/// <summary>
	/// Serializable copy of the SDK access token, kept so that a session can be rebuilt on a later
	/// start.
	/// </summary>
	private class AccessTokenContainer
	{
		public string TokenString;
		public string UserId;
		public DateTime ExpirationDate;
		public string[] Permissions;
	}

	/// <summary>
	/// Must run only after a successful login, because it reads the SDK's current access token.
	/// </summary>
	private void SaveAccessToken()
	{
		var token = AccessToken.CurrentAccessToken;
		EncryptedPlayerPrefs.SetObject(AccessTokenKey, new AccessTokenContainer {
			TokenString = token.TokenString,
			ExpirationDate = token.ExpirationTime,
			UserId = token.UserId,
			Permissions = token.Permissions.ToArray()
		});
	}

	/// <summary>
	/// Rebuilds the SDK token from the stored container and starts LoadPlayerData with no callback.
	/// It returns whether the SDK then counts the session as logged in, and records that result in
	/// _loggedInWithAccessToken.
	/// </summary>
	private bool TryLoadAccessToken()
	{
		if (EncryptedPlayerPrefs.HasKey(AccessTokenKey))
		{
			var deserialized = EncryptedPlayerPrefs.GetObject<AccessTokenContainer>(AccessTokenKey);
			AccessToken.CurrentAccessToken = new AccessToken(deserialized.TokenString, deserialized.UserId, deserialized.ExpirationDate, deserialized.Permissions);
			// Joins the permissions with spaces; for example, public_profile and email give
			// "public_profile email". Aggregate without a seed needs at least one element.
			var permissions = AccessToken.CurrentAccessToken.Permissions.Aggregate((acc, p) => acc + " " + p);
			LoadPlayerData(null);
			Debug.Log("FacebookNetwork.TryLoadAccessToken: Restored Facebook access token with permissions" + permissions + ". IsLoggedIn: " + IsLoggedIn);

			_loggedInWithAccessToken = IsLoggedIn;
			return IsLoggedIn;
		}
		return false;
	}

	private void ForgetAccessToken()
	{
		EncryptedPlayerPrefs.DeleteKey(AccessTokenKey);
	}

	/// <summary>
	/// After the SDK is initialised, a stored token that does not restore a logged-in session leads
	/// to a delayed interactive login. In every other case, including when no token is stored,
	/// StateRestored is set at once.
	/// </summary>
	public void RestoreLoginState()
	{
		InitDelegate initDelegate = () => 
		{
			// Order matters here: TryLoadAccessToken runs only when a token is stored, and it has
			// side effects, because it assigns the SDK token and starts LoadPlayerData.
			if (EncryptedPlayerPrefs.HasKey(AccessTokenKey) && !TryLoadAccessToken())
			{
                InGameData.Instance.StartCoroutine(DelayedFacebookInit());
			}
			else
			{
				StateRestored = true;
			}
		};
		if (!IsInitialized)
		{
			FB.Init(initDelegate);
		}
		else
		{
			initDelegate();
		}
	}

    /// <summary>
    /// Waits 30 frames and then one more second before running an interactive Login with no
    /// callback.
    /// </summary>
    private IEnumerator DelayedFacebookInit()
    {
        for (int i = 0; i < 30; ++i)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1);

        Login(null);
    }

	public void FillPlayerData(Action<SocilaNetworkCallbackParams> callback)
	{
		LoadPlayerData(callback);
	}

	/// <summary>
	/// Requests the friends who use the app. Whether or not that succeeds, it continues to
	/// FillFriendsInvitable, which reports LoggedIn with the callback. Scores are requested and
	/// queued actions start right after the request is sent, without waiting for its response.
	/// </summary>
	public void FillFriends(Action<SocilaNetworkCallbackParams> callback)
	{
		FB.API("/me/friends?fields=installed,first_name,picture", HttpMethod.GET, result =>
		{
			// Set on every response, even a malformed one, so a restored session counts as
			// restored once the friend request has answered.
			StateRestored = true;
			var data = Json.Deserialize(result.RawResult) as IDictionary;
			// The response must be a dictionary whose data entry is a list; anything else goes
			// straight on to the invitable friends.
			if (data == null || !data.Contains("data") || !(data["data"] is IEnumerable<object>))
			{
				FillFriendsInvitable(callback);
				return;
			}

			FillFriendsResult(data, false);
			ServerController.Instance.FBFriendToAward(null);

			FillFriendsInvitable(callback);

			// Progress is synced only after an interactive login, not when the session came from a
			// stored token.
			if (!_loggedInWithAccessToken)
			{
                InGameData.Instance.SyncProgress();
			}
		});

		GetScores();
		IteratePostLoginAction();
	}

	/// <summary>
	/// Merges each entry into _internalPlayer.Friends by id. A known id updates the existing
	/// FacebookFriend and an unknown id adds a new one, so a friend found in both lists appears
	/// once. Entries that are not dictionaries are skipped; a missing id, first_name or picture key
	/// makes the dictionary indexer throw.
	/// </summary>
	private void FillFriendsResult(IDictionary data, bool invitable)
	{
		var friendsListData = (IEnumerable<object>) data["data"];
		foreach (var friendObject in friendsListData)
		{
			var friendInfo = friendObject as Dictionary<string, object>;
			if (friendInfo == null)
			{
				continue;
			}

			var id = (string) friendInfo["id"];
			var actual = _internalPlayer.Friends.FirstOrDefault(f => f.SocialNetworkId == id) as FacebookFriend;
			if (actual == null)
			{
				actual = new FacebookFriend();
				_internalPlayer.AddFriend(actual);
			}

			var firstName = (string) friendInfo["first_name"];
			var picture = (IDictionary) friendInfo["picture"];
			var pictureData = (IDictionary) picture["data"];
			var pictureUrl = (string) pictureData["url"];
			// Only /me/friends requests installed, so entries from the invitable list keep their
			// earlier GameInstalled value.
			if (friendInfo.ContainsKey("installed"))
			{
				actual.GameInstalled = (bool) friendInfo["installed"];
			}

			actual.SocialNetworkId = id;
			actual.Name = firstName;
			actual.PictureUrl = pictureUrl;
			// Invitable is only ever set to true and is never cleared here.
			if (invitable)
			{
				actual.Invitable = true;
			}
		}
	}

	/// <summary>
	/// A malformed response and a valid one both end in the LoggedIn state change that carries the
	/// callback; only valid data updates the friend list first.
	/// </summary>
	private void FillFriendsInvitable(Action<SocilaNetworkCallbackParams> callback)
	{
		FB.API("/me/invitable_friends?fields=id,first_name,picture&limit=500", HttpMethod.GET, result =>
		{
			var data = Json.Deserialize(result.RawResult) as IDictionary;
			if (data == null || !data.Contains("data") || !(data["data"] is IEnumerable<object>))
			{
				SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.Facebook, SocialNetworkManager.NetworkState.LoggedIn, callback);
				return;
			}

			FillFriendsResult(data, true);
			SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.Facebook, SocialNetworkManager.NetworkState.LoggedIn, callback);
		});
	}

	/// <summary>
	/// Runs the queued actions one at a time. Each action gets a completion callback that forwards
	/// the result to its entry's callback, removes the head and recurses. Entries without an action
	/// are dropped at once, and the queue stops when it is empty.
	/// </summary>
	private void IteratePostLoginAction()
	{
		if (!_postLoginActions.Any())
		{
			return;
		}

		var action = _postLoginActions.First.Value.PostloginAction;
		if (action == null)
		{
			_postLoginActions.RemoveFirst();
			IteratePostLoginAction();
			return;
		}

		action(cbres =>
		{
			// The head is removed only after this callback runs, so First still refers to the
			// entry whose action just completed.
			var callback = _postLoginActions.First.Value.Callback;
			if (callback != null)
			{
				callback(cbres);
			}

			_postLoginActions.RemoveFirst();
			IteratePostLoginAction();
		});
	}

	private void GetScores()
	{
		// The path is the app id followed by /scores.
		FB.API(string.Format("{0}/scores", FB.AppId), HttpMethod.GET, OnScoresReceived, null);
	}

	private void OnScoresReceived(IGraphResult result)
	{
	}

	/// <summary>
	/// Clears the local state and deletes the stored token before logging the SDK out, so
	/// RestoreLoginState will not resume this session on the next start.
	/// </summary>
	public void Logout(Action<SocilaNetworkCallbackParams> callback)
	{
		IsLoggingIn = false;
		_internalPlayer = null;
		ForgetAccessToken();
		if (FB.IsLoggedIn)
		{
			FB.LogOut();
		}

		SocialNetworkManager.StoreFacebookInstantState(false);
		SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.Facebook, SocialNetworkManager.NetworkState.LoggedOut, callback);
	}

	public void SavePlayerData(Action<SocilaNetworkCallbackParams> callback)
	{ }

	/// <summary>
	/// Fetches the id, first name and picture of the current user and replaces _internalPlayer with
	/// a new profile. It then chains into FillFriends with the same callback and sends the user
	/// data to the server. A Graph error goes to InvokeErrorCallback and ends the chain. Only an
	/// OverflowException raised while the request is being issued is caught.
	/// </summary>
	public void LoadPlayerData(Action<SocilaNetworkCallbackParams> callback)
	{
		try
		{
			FB.API("/me?fields=id,first_name,picture", HttpMethod.GET, result =>
			{
				if (result.Error != null)
				{
					InvokeErrorCallback(callback, result);
					return;
				}

				var data = (IDictionary) Json.Deserialize(result.RawResult);
				// The picture is parsed leniently by ParsePicture, but the id and first_name
				// entries must be present.
				_internalPlayer = new FacebookPlayerProfile(this, data["id"].ToString(), data["first_name"].ToString(), ParsePicture(data["picture"]));
				_internalPlayer.LoadData();

				FillFriends(callback);

				ServerController.Instance.SendFacebookUserData(_internalPlayer.FacebookId, _internalPlayer.Name, _internalPlayer.PictureUrl);
			});
		}
		catch (OverflowException exc)
		{
			Debug.LogWarning("Number Overflow in Facebook SDK: " + exc);
			return;
		}
	}

	/// <summary>
	/// Does nothing when the callback is null; when no result is given, Error and Message both stay
	/// null.
	/// </summary>
	private void InvokeErrorCallback(Action<SocilaNetworkCallbackParams> callback, IGraphResult result = null)
	{
		if (callback != null)
		{
			var callbackParams = new SocilaNetworkCallbackParams
			{
				Error = result == null ? null : result.Error,
				Message = result == null ? null : result.RawResult
			};
			callback(callbackParams);
		}
	}

	/// <summary>
	/// Checks the share config and then makes sure a session exists. During a login it queues
	/// itself; otherwise it logs in and calls itself again on success. Any non-null login result
	/// counts as a failure and is passed to the caller.
	/// </summary>
	public void PostToWall(IWallData wallData, Action<SocilaNetworkCallbackParams> callback)
	{
		if (_shareProfile == null || _shareProfile.IsValid == false)
		{
			if (callback != null)
			{
				var cbParam = new SocilaNetworkCallbackParams();
				cbParam.Error = "PostToWall error";
				cbParam.Message = "ShareProfile is wrong or doesn't exist";
				callback(cbParam);
			}

			return;
		}

		if (IsLoggedIn == false)
		{
			if (IsLoggingIn)
			{
				LoginAfterInit = true;
				var item = new PostLoginActionInfo
				{
					PostloginAction = c => PostToWall(wallData, c),
					Callback = callback
				};
				_postLoginActions.AddLast(item);
				return;
			}

			Login(cbParams =>
			{
				if (cbParams != null)
				{
					if (callback != null)
					{
						callback(cbParams);
					}

					return;
				}

				PostToWall(wallData, callback);
			});
			return;
		}

		// Random.Range(int, int) excludes its upper bound. With 3 URLs it draws from 0 to 299, and
		// the modulo maps those 300 values to 0, 1 and 2, 100 values each.
		var pictureUrl = _shareProfile.PictureUrls[UnityEngine.Random.Range(0, _shareProfile.PictureUrls.Count * 100) % _shareProfile.PictureUrls.Count];
		// The link, caption, description and picture are localisation keys and are resolved before
		// use; new Uri needs each resolved URL to be absolute.
		FB.ShareLink(new Uri(Localization.Get(_shareProfile.Link)), Localization.Get(_shareProfile.LinkCaption), Localization.Get(_shareProfile.LinkDescription), new Uri(Localization.Get(pictureUrl)), result =>
		{
			if (callback == null)
			{
				return;
			}

			// Success is reported as a null argument; an error produces params holding the error
			// text and the raw result.
			SocilaNetworkCallbackParams callbackParams = null;
			if (!string.IsNullOrEmpty(result.Error))
			{
				callbackParams = new SocilaNetworkCallbackParams();
				callbackParams.Error = result.Error;
				callbackParams.Message = result.RawResult;
			}

			callback(callbackParams);
		});
	}

	private void OnInitComplete()
	{
		if (LoginAfterInit)
		{
			Login(_loginCallbackWhileInit);
		}
	}

	private void OnGameHidden(bool soleArg)
	{
	}

	private void OnSequenceLoginCallback(SocilaNetworkCallbackParams cbParams)
	{
		if (_sequenceLoginCallback != null)
		{
			_sequenceLoginCallback(cbParams);
		}
	}

	/// <summary>
	/// Stores the callback and reports null at once if a session already exists. Otherwise it runs
	/// Login, then OnSequenceLoggedIn, LoadPlayerData, OnSequencePlayerDataLoaded, FillFriends and
	/// LoadSequenceFriends, and stops at the first result that carries an error.
	/// </summary>
	public void StartLoginSequence(Action<SocilaNetworkCallbackParams> callback)
	{
		_sequenceLoginCallback = callback;
		if (IsLoggedIn)
		{
			OnSequenceLoginCallback(null);
			return;
		}

		Login(OnSequenceLoggedIn);
	}

	/// <summary>
	/// Reports "FB is not logged in" when there is no session. Otherwise it posts the score as a
	/// string form field to /me/scores and reports null on success, or the error and the raw result
	/// on failure.
	/// </summary>
	public void PublishScores(int score, int lastLevelId, int lives, Action<SocilaNetworkCallbackParams> callback)
	{
		if (!IsLoggedIn)
		{
			if (callback != null)
			{
				var cbParams = new SocilaNetworkCallbackParams {Error = "FB is not logged in"};
				callback(cbParams);
			}

			return;
		}

		_publishScoresCallback = callback;

		var scoresData = new Dictionary<string, string>();
		scoresData["score"] = score.ToString();

		FB.API("/me/scores", HttpMethod.POST, result =>
		{
			if (result.Error != null)
			{
				if (_publishScoresCallback != null)
				{
					var callbackParams = new SocilaNetworkCallbackParams {Error = result.Error, Message = result.RawResult};
					_publishScoresCallback(callbackParams);
				}

				return;
			}

			if (_publishScoresCallback != null)
			{
				_publishScoresCallback(null);
			}
		}, scoresData);
	}

	private void OnSequenceLoggedIn(SocilaNetworkCallbackParams callback)
	{
		// Only a result with a non-null Error stops the sequence; a null result, or one without an
		// error, continues to a fresh profile load.
		if (callback != null && callback.Error != null)
		{
			OnSequenceLoginCallback(callback);
			return;
		}

		LoadPlayerData(OnSequencePlayerDataLoaded);
	}

	private void OnSequencePlayerDataLoaded(SocilaNetworkCallbackParams callback)
	{
		if (callback != null && callback.Error != null)
		{
			OnSequenceLoginCallback(callback);
			return;
		}

		FillFriends(LoadSequenceFriends);
	}

	private void LoadSequenceFriends(SocilaNetworkCallbackParams callback)
	{
		OnSequenceLoginCallback(callback);
	}

	/// <summary>
	/// Walks a Graph picture object such as {data: {url: "..."}} and returns the url. A missing
	/// level, or a level that is not a dictionary, returns an empty string.
	/// </summary>
	public static string ParsePicture(object data)
	{
		var source = data as IDictionary;
		if (source == null || !source.Contains("data"))
		{
			return string.Empty;
		}

		var d = source["data"] as IDictionary;
		if (d == null || !d.Contains("url"))
		{
			return string.Empty;
		}

		return d["url"].ToString();
	}

	private void OnHideUnity(bool isGameShown)
	{
	}

	/// <summary>
	/// Uses the same login-or-queue flow as PostToWall. The queued action is this method itself, so
	/// when it is replayed it checks the profile again and, now logged in, opens the share dialog.
	/// </summary>
	public void AskForLive(Action<SocilaNetworkCallbackParams> callback)
	{
		if (_askForLiveProfile == null || _askForLiveProfile.IsValid == false)
		{
			if (callback != null)
			{
				var cbParam = new SocilaNetworkCallbackParams();
				cbParam.Error = "AskForLive error";
				cbParam.Message = "AskForLiveProfile is wrong or doesn't exist";
				callback(cbParam);
			}

			return;
		}

		if (IsLoggedIn == false)
		{
			if (IsLoggingIn)
			{
				LoginAfterInit = true;
				var item = new PostLoginActionInfo
				{
					PostloginAction = AskForLive,
					Callback = callback
				};

				_postLoginActions.AddLast(item);
				return;
			}

			Login(cbParams =>
			{
				if (cbParams != null)
				{
					if (callback != null)
					{
						callback(cbParams);
					}

					return;
				}

				AskForLive(callback);
			});
			return;
		}

		FB.ShareLink(new Uri(Localization.Get(_askForLiveProfile.Link)), Localization.Get(_askForLiveProfile.LinkCaption), Localization.Get(_askForLiveProfile.LinkDescription),
			new Uri(Localization.Get(_askForLiveProfile.PicureUrl)), result =>
			{
				if (callback == null)
				{
					return;
				}

				SocilaNetworkCallbackParams callbackParams = null;
				if (!string.IsNullOrEmpty(result.Error))
				{
					callbackParams = new SocilaNetworkCallbackParams();
					callbackParams.Error = result.Error;
					callbackParams.Message = result.RawResult;
				}

				callback(callbackParams);
			});
	}

	/// <summary>
	/// Mirrors AskForLive, using the key profile and its own error text.
	/// </summary>
	public void AskForKeys(Action<SocilaNetworkCallbackParams> callback)
	{
		if (_askForKeyProfile == null || _askForKeyProfile.IsValid == false)
		{
			if (callback != null)
			{
				var cbParam = new SocilaNetworkCallbackParams();
				cbParam.Error = "AskForKey error";
				cbParam.Message = "AskForKeyProfile is wrong or doesn't exist";
				callback(cbParam);
			}

			return;
		}

		if (IsLoggedIn == false)
		{
			if (IsLoggingIn)
			{
				LoginAfterInit = true;
				var item = new PostLoginActionInfo
				{
					PostloginAction = AskForKeys,
					Callback = callback
				};
				_postLoginActions.AddLast(item);
				return;
			}

			Login(cbParams =>
			{
				if (cbParams != null)
				{
					if (callback != null)
					{
						callback(cbParams);
					}

					return;
				}

				AskForKeys(callback);
			});
			return;
		}

		FB.ShareLink(new Uri(Localization.Get(_askForKeyProfile.Link)), Localization.Get(_askForKeyProfile.LinkCaption), Localization.Get(_askForKeyProfile.LinkDescription),
			new Uri(Localization.Get(_askForKeyProfile.PicureUrl)), result =>
			{
				if (callback == null)
				{
					return;
				}

				SocilaNetworkCallbackParams callbackParams = null;
				if (!string.IsNullOrEmpty(result.Error))
				{
					callbackParams = new SocilaNetworkCallbackParams();
					callbackParams.Error = result.Error;
					callbackParams.Message = result.RawResult;
				}

				callback(callbackParams);
			});
	}

	/// <summary>
	/// Sends an app request to the given ids once a session exists. The callback receives true
	/// unless the response carries an error.
	/// </summary>
	public void InviteFriends(Action<bool> callback, IEnumerable<string> to)
	{
		WhileLoggedIn(false, () => FB.AppRequest(Localization.Get(_inviteFriendsProfile.Message), to, null, null, null, string.Empty, Localization.Get(_inviteFriendsProfile.WindowTitle),
			res => 
			{
				if (!string.IsNullOrEmpty(res.Error))
				{
					Debug.Log("FBERR: " + res.Error + ", raw: " + res.RawResult);
					GameObjectUtility.SafeInvoke(callback, false);
				}
				else
				{
					GameObjectUtility.SafeInvoke(callback, true);
				}
			}));
	}

	public void ShowAchievementsUI()
	{
	}

	public void ShowLeaderBoardUI()
	{
	}

	public void ReportProgress(string achievementId, Action<SocilaNetworkCallbackParams> callback)
	{
		// Always reports success by passing null.
		GameObjectUtility.SafeInvoke(callback, null);
	}

	public void ShareScreenshot()
	{
		WhileLoggedIn(true, () => InGameData.Instance.StartCoroutine(ShareScreenshotLoggedCoroutine()));
	}

	/// <summary>
	/// Waits for the end of the frame so that ReadPixels captures the finished frame. It encodes
	/// the capture as PNG and, if the user confirms the dialog, uploads it to me/photos with the
	/// optional caption.
	/// </summary>
	private IEnumerator ShareScreenshotLoggedCoroutine()
	{
		yield return new WaitForEndOfFrame();
		var snap = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		snap.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		snap.Apply();

		var screenshot = snap.EncodeToPNG();
		MainMenuController.Instance.ShowShareDialog(snap, (confirmed, description) =>
		{
			if (!confirmed)
			{
				return;
			}

			var form = new WWWForm();
			form.AddBinaryData("source", screenshot, "picture.png");
			if (description != null)
			{
				form.AddField("caption", description);
			}
			FB.API("me/photos", HttpMethod.POST, null, form);
		});
	}

	/// <summary>
	/// Runs the action at once when logged in. During a login it queues a wrapper that runs the
	/// action and then reports completion straight away, so the queue moves on. Otherwise it logs
	/// in first; if that login fails, the action does not run and nothing is reported.
	/// </summary>
	private void WhileLoggedIn(bool publishActions, Action action)
	{
		if (!IsLoggedIn)
		{
			if (IsLoggingIn)
			{
				LoginAfterInit = true;
				var item = new PostLoginActionInfo
				{
					PostloginAction = x => { action(); x(null); }
				};
				_postLoginActions.AddLast(item);
			}
			else
			{
				Login(cbParams =>
				{
					if (cbParams != null)
					{
						return;
					}

					action();
				});
			}
		}
		else
		{
			action();
		}
	}

	/// <summary>
	/// When no Facebook controller exists, it logs an error, hides the current dialog and returns
	/// null. Otherwise it returns the current player, which is null before a profile has loaded.
	/// </summary>
	public static FacebookPlayerProfile GetPlayerProfile()
	{
		var facebook = SocialNetworkManager.FacebookController;
		if (facebook == null)
		{
			Debug.LogError("facebook == null");
			MainMenuController.Instance.HideDialog();
			return null;
		}

		var profile = facebook.CurrentPlayer as FacebookPlayerProfile;
		return profile;
	}

	/// <summary>
	/// PostloginAction receives a completion callback and must call it; until it does, the queue
	/// does not move past this entry.
	/// </summary>
	private struct PostLoginActionInfo
	{
		public Action<Action<SocilaNetworkCallbackParams>> PostloginAction;

		public Action<SocilaNetworkCallbackParams> Callback;
	}
}
