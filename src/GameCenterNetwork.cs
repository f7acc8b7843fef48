using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

/// <summary>
/// Game Center implementation of ISocialNetwork. Only sign-in, profile, friends, leaderboard and
/// achievements do real work. The other operations complete at once with a null result, which
/// callers treat as success.
/// </summary>
public class GameCenterNetwork : ISocialNetwork {
	private GameCenterPlayerProfile _gameCenterPlayerProfile;

	#region Properties

	/// <summary>
	/// Инфо о профиле текущего игрока.
	/// </summary>
	public IPlayerProfile CurrentPlayer {
		get { return _gameCenterPlayerProfile; }
	}

	/// <summary>
	/// Есть ли возможность приглашать друзей.
	/// </summary>
	public bool IsCanInviteFriends {
		get { return false; }
	}

	/// <summary>
	/// Есть ли возможность публиковать сообщение на стену.
	/// </summary>
	public bool IsCanSendToWall {
		get { return false; }
	}

	/// <summary>
	/// Есть ли возможность использовать Лидерборды.
	/// </summary>
	public bool IsHasLeaderBoard {
		get { return true; }
	}

	/// <summary>
	/// Есть ли возможность читать очки.
	/// </summary>
	public bool IsCanGetScore {
		get { return true; }
	}

	/// <summary>
	/// Есть ли возможность записывать очки.
	/// </summary>
	public bool IsCanPostScore {
		get { return true; }
	}

	/// <summary>
	/// Имя соц. Сети.
	/// </summary>
	public string NetworkName {
		get { return "Game center"; }
	}

	/// <summary>
	/// Произведен ли вход.
	/// </summary>
	public bool IsLoggedIn { get; private set; }

	/// <summary>
	/// Выполняется ли вход.
	/// </summary>
	public bool IsLoggingIn { get; private set; }

	/// <summary>
	/// Ид лидерборда.
	/// </summary>
	public string LeaderboardId {
		get { return "FatalFightLeaderboard"; }
	}

	/// <summary>
	/// Тип сети.
	/// </summary>
	public SocialNetworkManager.NetworkType NetworkType { get; private set; }

	/// <summary>
	/// Callbacks from Login calls made while a sign-in is already running. They are all answered
	/// once, with the same result as the first call, and then cleared.
	/// </summary>
	private readonly List<Action<SocilaNetworkCallbackParams>> _postLoginActions =
		new List<Action<SocilaNetworkCallbackParams>>();

	#endregion

	#region Public methods

	/// <summary>
	/// Произвести вход (логин).
	/// </summary>
	/// <param name="callback">Вызывается по окончании входа.</param>
	public void Login(Action<SocilaNetworkCallbackParams> callback) {
		Debug.Log("<<<<<< GameCenter Login");
		// A repeat call after a successful sign-in only reports success. It does not rebuild the
		// profile or friend list.
		if (IsLoggedIn) {
			Debug.Log("<<<<<< GameCenter Login IsLoggedIn");
			IsLoggingIn = false;
			GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
			return;
		}
		// Only one Authenticate request runs at a time. Later callers wait for its outcome.
		if (IsLoggingIn) {
			Debug.Log("<<<<<< GameCenter Login IsLoggingIn");
			_postLoginActions.Add(callback);
			return;
		}
		SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GameCenter,
			SocialNetworkManager.NetworkState.LoggingIn, null);
		IsLoggingIn = true;
		// Both branches answer queued callers first and the direct caller second, then clear the
		// queue.
		Social.localUser.Authenticate((bool res) => {
			IsLoggingIn = false;
			Debug.Log("<<<<<< GameCenter Authenticate(" + res + ")");
			if (!res) {
				var cbParams = new SocilaNetworkCallbackParams {Error = "GameCenter error", Message = "Can't login to GameCenter"};
				foreach (var action1 in _postLoginActions) {
					GameObjectUtility.SafeInvoke(action1, cbParams);
				}
				GameObjectUtility.SafeInvoke(callback, cbParams);
				_postLoginActions.Clear();
				SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GameCenter,
					SocialNetworkManager.NetworkState.LoggedOut, null);
				return;
			}
			// This must be set before FillPlayerData, which refuses to run when not logged in.
			IsLoggedIn = true;

			GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
			// Callers are completed only after the friend list load finishes, not when
			// authentication succeeds.
			FillPlayerData((SocilaNetworkCallbackParams cbInfo) => {
				foreach (var action1 in _postLoginActions) {
					GameObjectUtility.SafeInvoke(action1, cbInfo);
				}
				GameObjectUtility.SafeInvoke(callback, cbInfo);
				_postLoginActions.Clear();
			});

			// The created leaderboard object is not kept or loaded.
			var board = Social.CreateLeaderboard();
			board.id = LeaderboardId;

			// LoggedIn is announced right after FillPlayerData starts, usually before the friend
			// callbacks fire.
			SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GameCenter,
				SocialNetworkManager.NetworkState.LoggedIn, null);
		});
	}

	/// <summary>
	/// Произвести выход (логаут).
	/// </summary>
	/// <param name="callback">Вызывается по окончании выхода.</param>
	public void Logout(Action<SocilaNetworkCallbackParams> callback) {
		GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
	}

	/// <summary>
	/// Сохранить данные.
	/// </summary>
	/// <param name="callback">Вызывается по окончании записи.</param>
	public void SavePlayerData(Action<SocilaNetworkCallbackParams> callback) {
		GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
	}

	/// <summary>
	/// Загрузить данные.
	/// </summary>
	/// <param name="callback">Вызывается по окончании чтения.</param>
	public void LoadPlayerData(Action<SocilaNetworkCallbackParams> callback) {
		GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
	}

	/// <summary>
	/// Пригласить друзей.
	/// </summary>
	/// <param name="callback">Вызывается по окончании выполнения операции.</param>
	public void InviteFriends(Action<SocilaNetworkCallbackParams> callback) {
		GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
	}

	/// <summary>
	/// Отправить сообщение на стену.
	/// </summary>
	/// <param name="wallData">Данные.</param>
	/// <param name="callback">Вызывается по окончании выполнения операции.</param>
	public void PostToWall(IWallData wallData, Action<SocilaNetworkCallbackParams> callback) {
		GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
	}

	/// <summary>
	/// Запросить информацию о профиле.
	/// </summary>
	/// <param name="callback">Вызывается по окончании выполнения операции.</param>
	public void FillPlayerData(Action<SocilaNetworkCallbackParams> callback) {
		if (!IsLoggedIn) {
			Debug.Log("=== GooglePlayNetwork::FillPlayerData !IsLoggedIn");
			var _cbParams = new SocilaNetworkCallbackParams {Error = "Error", Message = "Is not authenticated"};
			GameObjectUtility.SafeInvoke(callback, _cbParams);
			return;
		}
		// Each call replaces the profile, so friends from any earlier fill are dropped.
		_gameCenterPlayerProfile = new GameCenterPlayerProfile(this, Social.localUser.id, Social.localUser.userName,
			Social.localUser.image);
		FillFriends(callback);
		// The server report is sent at once and does not wait for the friend list.
		ServerController.Instance.SendGameCenterUserData(Social.localUser.id, Social.localUser.userName);
	}

	/// <summary>
	/// Запросить информацию о друзьях.
	/// </summary>
	/// <param name="callback">Вызывается по окончании выполнения операции.</param>
	public void FillFriends(Action<SocilaNetworkCallbackParams> callback) {
		if (!IsLoggedIn) {
			var _cbParams = new SocilaNetworkCallbackParams {Error = "Error", Message = "Is not authenticated"};
			GameObjectUtility.SafeInvoke(callback, _cbParams);
			return;
		}
		Social.localUser.LoadFriends(success => {
			if (!success) {
				// A failed friend load still reports success (null), so sign-in does not fail
				// because of friends.
				GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
				return;
			}
			// Friends are appended. Calling this twice on the same profile adds duplicates.
			foreach (IUserProfile profile in Social.localUser.friends) {
				var friend = new GameCenterFriend(profile.id, profile.userName, profile.image);
				_gameCenterPlayerProfile.AddFriend(friend);
			}
			GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
		});
	}

	/// <summary>
	/// Произвести вход в сеть и запросить информацию о профиле.
	/// </summary>
	/// <param name="callback">Вызывается по окончании выполнения операции.</param>
	public void StartLoginSequence(Action<SocilaNetworkCallbackParams> callback) {
		Login(callback);
	}

	/// <summary>
	/// Отправить счет в лидерборды.
	/// </summary>
	/// <param name="score">Очки.</param>
	/// <param name="lastLevelId">Последний уровень.</param>
	/// <param name="lives">Жизни.</param>
	/// <param name="callback">Вызывается по окончании выполнения операции.</param>
	public void PublishScores(int score, int lastLevelId, int lives, Action<SocilaNetworkCallbackParams> callback) {
		if (!IsLoggedIn) {
			// If not signed in, this signs in and retries on success. On failure the caller's
			// callback receives the sign-in error.
			Login(res => {
				if (res == null) {
					PublishScores(score, lastLevelId, lives, callback);
				} else {
					GameObjectUtility.SafeInvoke(callback, res);
				}
			});
			return;
		}
		Social.ReportScore(score, LeaderboardId, success => {
			var _cbParams = success
				? null
				: new SocilaNetworkCallbackParams {Error = "Error", Message = "Can't post scores"};
			GameObjectUtility.SafeInvoke(callback, _cbParams);
		});
	}

	/// <summary>
	/// Произвести запрос на жизни.
	/// </summary>
	/// <param name="callback">Вызывается по окончании выполнения операции.</param>
	public void AskForLive(Action<SocilaNetworkCallbackParams> callback) {
		GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
	}

	/// <summary>
	/// Произвести запрос на ключи.
	/// </summary>
	/// <param name="callback">Вызывается по окончании выполнения операции.</param>
	public void AskForKeys(Action<SocilaNetworkCallbackParams> callback) {
		GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
	}

	/// <summary>
	/// Произвести приглашение друзей в игру.
	/// </summary>
	/// <param name="callback">Вызывается по окончании выполнения операции.</param>
	public void InviteToGame(Action<SocilaNetworkCallbackParams> callback, IEnumerable<string> exclude) {
		GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
	}

	/// <summary>
	/// Показать достижения.
	/// </summary>
	public void ShowAchievementsUI() {
		if (!IsLoggedIn) {
			Login(res => {
				if (res == null) {
					ShowAchievementsUI();
				}
			});
			return;
		}
		Social.ShowAchievementsUI();
	}

	/// <summary>
	/// Показать лидерборды.
	/// </summary>
	public void ShowLeaderBoardUI() {
		if (!IsLoggedIn) {
			Login(res => {
				if (res == null) {
					ShowLeaderBoardUI();
				}
			});
			return;
		}
		Social.ShowLeaderboardUI();
	}

	/// <summary>
	/// Открыть достижение.
	/// </summary>
	/// <param name="achievementId">Ид Достижения.</param>
	/// <param name="callback">Вызывается по окончании выполнения операции.</param>
	public void ReportProgress(string achievementId, Action<SocilaNetworkCallbackParams> callback) {
		if (!IsLoggedIn) {
			Login(res => {
				if (res == null) {
					ReportProgress(achievementId, callback);
				} else {
					GameObjectUtility.SafeInvoke(callback, res);
				}
			});
			return;
		}
		// 100.0 percent marks the achievement as fully unlocked, not as partial progress.
		Social.ReportProgress(achievementId, 100.0, success => {
			SocilaNetworkCallbackParams _cbParams = null;
			if (!success) {
				_cbParams = new SocilaNetworkCallbackParams {Error = "Error", Message = "Can't open achievement"};
			}
			GameObjectUtility.SafeInvoke(callback, _cbParams);
		});
	}

	/// <summary>
	/// Симулировать вход в соцсеть.
	/// </summary>
	/// <param name="callback">Вызывается по окончании выполнения операции.</param>
	private void SimulateLogin(Action<SocilaNetworkCallbackParams> callback) {
		// Without InGameData there is no object to host the coroutine, so this reports LoggedOut
		// yet still passes a null (success) result to the callback.
		if (InGameData.Instance == null) {
			SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GameCenter,
				SocialNetworkManager.NetworkState.LoggedOut, null);
			GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
			return;
		}
		if (IsLoggedIn) {
			IsLoggingIn = false;
			GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
			return;
		}
		if (IsLoggingIn) {
			_postLoginActions.Add(callback);
			return;
		}
		IsLoggingIn = true;
		SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GameCenter,
			SocialNetworkManager.NetworkState.LoggingIn, null);
		InGameData.Instance.StartCoroutine(LoginSimulation(2f, callback));
	}

	/// <summary>
	/// Fakes a sign-in after the given delay. Unlike the real path, it does not drain
	/// _postLoginActions, so callers queued during the simulation are never answered.
	/// </summary>
	private IEnumerator LoginSimulation(float delay, Action<SocilaNetworkCallbackParams> callback) {
		yield return new WaitForSeconds(delay);
		IsLoggedIn = true;
		IsLoggingIn = false;
		SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GameCenter,
			SocialNetworkManager.NetworkState.LoggedIn, null);
		GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
	}

	#endregion
}
