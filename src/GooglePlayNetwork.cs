using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

/// <summary>
/// Google Play implementation of ISocialNetwork. Sign-in state comes from the Play Games plugin,
/// not from a local flag.
/// </summary>
public class GooglePlayNetwork : ISocialNetwork
{
    private GooglePlayPlayerProfiel _googlePlayerProfile;

    public GooglePlayNetwork()
    {
        // Makes Play Games the Unity Social backend, so Social.* calls below go through Google
        // Play. This must happen before any of them.
        PlayGamesPlatform.Activate();
    }

    #region Properties

    /// <summary>
    /// Инфо о профиле текущего игрока.
    /// </summary>
    public IPlayerProfile CurrentPlayer
    {
        get { return _googlePlayerProfile; }
    }

    /// <summary>
    /// Есть ли возможность приглашать друзей.
    /// </summary>
    public bool IsCanInviteFriends
    {
        get { return false; }
    }

    /// <summary>
    /// Есть ли возможность публиковать сообщение на стену.
    /// </summary>
    public bool IsCanSendToWall
    {
        get { return true; }
    }

    /// <summary>
    /// Есть ли возможность использовать Лидерборды.
    /// </summary>
    public bool IsHasLeaderBoard
    {
        get { return true; }
    }

    /// <summary>
    /// Есть ли возможность читать очки.
    /// </summary>
    public bool IsCanGetScore
    {
        get { return true; }
    }

    /// <summary>
    /// Есть ли возможность записывать очки.
    /// </summary>
    public bool IsCanPostScore
    {
        get { return true; }
    }

    /// <summary>
    /// Имя соц. Сети.
    /// </summary>
    public string NetworkName
    {
        get { return "Google Play"; }
    }

    /// <summary>
    /// Произведен ли вход.
    /// </summary>
    public bool IsLoggedIn
    {
        // Asks the plugin on each read. In the editor, where sign-in is simulated, this stays
        // false.
        get { return PlayGamesPlatform.Instance.IsAuthenticated(); }
    }

    /// <summary>
    /// Выполняется ли вход.
    /// </summary>
    public bool IsLoggingIn { get; private set; }

    /// <summary>
    /// Тип сети.
    /// </summary>
    public SocialNetworkManager.NetworkType NetworkType
    {
        get { return SocialNetworkManager.NetworkType.GooglePlay; }
    }

    #endregion

    #region Public methods

    private const bool DisableGooglePlay = false;

    /// <summary>
    /// Произвести вход (логин).
    /// </summary>
    /// <param name="callback">Вызывается по окончании входа.</param>
    public void Login(Action<SocilaNetworkCallbackParams> callback)
    {
        Debug.Log("=== GooglePlayNetwork::Login");
        // The editor has no Play services, so sign-in is simulated there instead.
        if (Application.isEditor)
        {
            SimulateLogin(callback);
            return;
        }

        // LoggingIn is announced even when already signed in. In that case no LoggedIn state
        // follows, only the profile fill.
        IsLoggingIn = true;
        SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GooglePlay,
            SocialNetworkManager.NetworkState.LoggingIn, null);

        // When already authenticated, this skips Authenticate and only rebuilds the profile and
        // friends.
        if (IsLoggedIn)
        {
            Debug.Log("=== GooglePlayNetwork::IsLoggedIn");
            IsLoggingIn = false;
            FillPlayerData(callback);
            return;
        }

        if (SpecialOfferController.Instance != null)
        {
            // The sign-in UI can pause and resume the app, so the on-resume offer is suppressed
            // for this session.
            SpecialOfferController.Instance.IsOnResumeAllowedInSession = false;
        }

        // Concurrent calls are not queued here. Each call starts its own Authenticate.
        Social.localUser.Authenticate(sucess =>
        {
            Debug.Log("=== GooglePlayNetwork::Authenticate: " + sucess);
            IsLoggingIn = false;
            if (sucess)
            {
                // Saves that sign-in succeeded before announcing the LoggedIn state.
                SocialNetworkManager.StoreGooglePlayLoginState(true);
                SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GooglePlay,
                    SocialNetworkManager.NetworkState.LoggedIn, null);
                FillPlayerData(callback);
                return;
            }
            var cbParams = new SocilaNetworkCallbackParams {Error = "Error", Message = "Can't login to Google Play services"};
            GameObjectUtility.SafeInvoke(callback, cbParams);
            SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GooglePlay,
                SocialNetworkManager.NetworkState.LoggedOut, null);
        });
    }

    /// <summary>
    /// Произвести выход (логаут).
    /// </summary>
    /// <param name="callback">Вызывается по окончании выхода.</param>
    public void Logout(Action<SocilaNetworkCallbackParams> callback)
    {

    }

    /// <summary>
    /// Сохранить данные.
    /// </summary>
    /// <param name="callback">Вызывается по окончании записи.</param>
    public void SavePlayerData(Action<SocilaNetworkCallbackParams> callback)
    {

    }

    /// <summary>
    /// Загрузить данные.
    /// </summary>
    /// <param name="callback">Вызывается по окончании чтения.</param>
    public void LoadPlayerData(Action<SocilaNetworkCallbackParams> callback)
    {

    }

    /// <summary>
    /// Пригласить друзей.
    /// </summary>
    /// <param name="callback">Вызывается по окончании выполнения операции.</param>
    public void InviteFriends(Action<SocilaNetworkCallbackParams> callback)
    {

    }

    /// <summary>
    /// Отправить сообщение на стену.
    /// </summary>
    /// <param name="wallData">Данные.</param>
    /// <param name="callback">Вызывается по окончании выполнения операции.</param>
    public void PostToWall(IWallData wallData, Action<SocilaNetworkCallbackParams> callback)
    {
    }

    /// <summary>
    /// Запросить информацию о профиле.
    /// </summary>
    /// <param name="callback">Вызывается по окончании выполнения операции.</param>
    public void FillPlayerData(Action<SocilaNetworkCallbackParams> callback)
    {
        Debug.Log("=== GooglePlayNetwork::FillPlayerData");

        if (!IsLoggedIn)
        {
            Debug.Log("=== GooglePlayNetwork::FillPlayerData !IsLoggedIn");
            var _cbParams = new SocilaNetworkCallbackParams { Error = "Error", Message = "Is not authenticated" };
            GameObjectUtility.SafeInvoke(callback, _cbParams);
            return;
        }

        // Each fill replaces the profile and drops any earlier friends.
        _googlePlayerProfile =
            new GooglePlayPlayerProfiel(this, Social.localUser.id, Social.localUser.userName, Social.localUser.image);
        FillFriends(callback);
        // GoogleId is the SocialNetworkId, which is the plugin's local user id. The report is sent
        // without waiting for the friend load.
        ServerController.Instance.SendGooglePlayUserData(_googlePlayerProfile.GoogleId, _googlePlayerProfile.Name);
    }

    /// <summary>
    /// Запросить информацию о друзьях.
    /// </summary>
    /// <param name="callback">Вызывается по окончании выполнения операции.</param>
    public void FillFriends(Action<SocilaNetworkCallbackParams> callback)
    {
        Debug.Log("=== GooglePlayNetwork::FillFriends");
        if (!IsLoggedIn)
        {
            Debug.Log("=== GooglePlayNetwork::FillFriends !IsLoggedIn");
            // This path calls the callback directly instead of through SafeInvoke, so a null
            // callback is skipped here explicitly.
            if (callback != null)
            {
                var cbParams = new SocilaNetworkCallbackParams { Error = "Error", Message = "Is not authenticated" };
                callback(cbParams);
            }
            return;
        }
        Social.localUser.LoadFriends(success =>
        {
            Debug.Log("=== GooglePlayNetwork::FillFriends: " + success);
            if (!success)
            {
                // A failed friend load still reports success (null).
                GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
                return;
            }
            foreach (var profile in Social.localUser.friends)
            {
                var friend = new GooglePlayFriend(profile.id, profile.userName, profile.image);
                // Appends to the current profile. Repeated fills on the same profile add
                // duplicates.
                _googlePlayerProfile.AddFriend(friend);
            }
            GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
        });
    }

    /// <summary>
    /// Отправить счет в лидерборды.
    /// </summary>
    /// <param name="score">Очки.</param>
    /// <param name="lastLevelId">Последний уровень.</param>
    /// <param name="callback">Вызывается по окончании выполнения операции.</param>
    public void PublishScores(int score, int lastLevelId, int lives, Action<SocilaNetworkCallbackParams> callback)
    {
        // Unlike Game Center, this does not try to sign in first. It fails at once.
        if (!IsLoggedIn)
        {
            var _cbParams = new SocilaNetworkCallbackParams {Error = "Error", Message = "Is not authenticated"};
            GameObjectUtility.SafeInvoke(callback, _cbParams);
            return;
        }
        // The same leaderboard that ShowLeaderBoardUI opens.
        Social.ReportScore(score, GPGIds.leaderboard_main_leaderboard, success =>
        {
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
    public void AskForLive(Action<SocilaNetworkCallbackParams> callback)
    {
        // The error tells callers this feature is not supported on Google Play.
        var _cbparams = new SocilaNetworkCallbackParams();
        _cbparams.Error = "GooglePlay AskForLive error";
        _cbparams.Message = "No implementation";
        GameObjectUtility.SafeInvoke(callback, _cbparams);
    }

    /// <summary>
    /// Произвести запрос на ключи.
    /// </summary>
    /// <param name="callback">Вызывается по окончании выполнения операции.</param>
    public void AskForKeys(Action<SocilaNetworkCallbackParams> callback)
    {
        var _cbparams = new SocilaNetworkCallbackParams();
        _cbparams.Error = "GooglePlay AskForKeys error";
        _cbparams.Message = "No implementation";
        GameObjectUtility.SafeInvoke(callback, _cbparams);
    }

    /// <summary>
    /// Произвести приглашение друзей в игру.
    /// </summary>
    /// <param name="callback">Вызывается по окончании выполнения операции.</param>
    public void InviteToGame(Action<SocilaNetworkCallbackParams> callback, IEnumerable<string> exclude)
    {
        var _cbparams = new SocilaNetworkCallbackParams();
        _cbparams.Error = "GooglePlay InviteToGame error";
        _cbparams.Message = "No implementation";
        GameObjectUtility.SafeInvoke(callback, _cbparams);
    }

    /// <summary>
    /// Показать достижения.
    /// </summary>
    public void ShowAchievementsUI()
    {
        // When signed out, this silently does nothing, with no sign-in attempt.
        if (!IsLoggedIn)
        {
            return;
        }
        Social.ShowAchievementsUI();
    }

    /// <summary>
    /// Показать лидерборды.
    /// </summary>
    public void ShowLeaderBoardUI()
    {
        if (!IsLoggedIn)
        {
            return;
        }
        PlayGamesPlatform.Instance.ShowLeaderboardUI(GPGIds.leaderboard_main_leaderboard);
    }

    /// <summary>
    /// Passes null, meaning success, when cbParams is omitted. A null callback is ignored.
    /// </summary>
    private static void InvokeCallback(Action<SocilaNetworkCallbackParams> callback,
        SocilaNetworkCallbackParams cbParams = null)
    {
        if (callback != null)
        {
            callback(cbParams);
        }
    }

    /// <summary>
    /// Произвести вход в сеть и запросить информацию о профиле.
    /// </summary>
    /// <param name="callback">Вызывается по окончании выполнения операции.</param>
    public void StartLoginSequence(Action<SocilaNetworkCallbackParams> callback)
    {
        // When already signed in, this reports success without rebuilding the profile.
        if (IsLoggedIn)
        {
            InvokeCallback(callback);
            return;
        }
        // Login already runs FillPlayerData and FillFriends, so the callback gets the friend load
        // result, which is null even when that load fails.
        Login(callback);
    }

    /// <summary>
    /// Открыть достижение.
    /// </summary>
    /// <param name="achievementId">Ид Достижения.</param>
    /// <param name="callback">Вызывается по окончании выполнения операции.</param>
    public void ReportProgress(string achievementId, Action<SocilaNetworkCallbackParams> callback)
    {
        // No sign-in check here. 100.0 percent unlocks the achievement fully.
        Social.ReportProgress(achievementId, 100.0, success =>
        {
            SocilaNetworkCallbackParams _cbParams = null;
            if (!success)
            {
                _cbParams = new SocilaNetworkCallbackParams { Error = "Error", Message = "Can't open achievement" };
            }
            GameObjectUtility.SafeInvoke(callback, _cbParams);
        });
    }

    /// <summary>
    /// Симулировать вход в соцсеть.
    /// </summary>
    /// <param name="callback">Вызывается по окончании выполнения операции.</param>
    private void SimulateLogin(Action<SocilaNetworkCallbackParams> callback)
    {
        if (InGameData.Instance == null)
        {
            SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GooglePlay,
                SocialNetworkManager.NetworkState.LoggedOut, null);
            GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
            return;
        }
        // In the editor IsLoggedIn comes from the plugin and stays false, so every simulated call
        // past the first waits for the 2-second delay.
        if (IsLoggedIn)
        {
            IsLoggingIn = false;
            GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
            return;
        }
        // A call made during a simulation in progress returns with its callback never invoked.
        // This path has no queue.
        if (IsLoggingIn)
        {
            return;
        }
        IsLoggingIn = true;
        SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GooglePlay,
            SocialNetworkManager.NetworkState.LoggingIn, null);
        InGameData.Instance.StartCoroutine(LoginSimulation(2f, callback));
    }

    /// <summary>
    /// Completes the fake sign-in without creating a player profile, so CurrentPlayer stays null in
    /// the editor.
    /// </summary>
    private IEnumerator LoginSimulation(float delay, Action<SocilaNetworkCallbackParams> callback)
    {
        yield return new WaitForSeconds(delay);
        IsLoggingIn = false;
        SocialNetworkManager.StoreGooglePlayLoginState(true);
        SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.GooglePlay,
            SocialNetworkManager.NetworkState.LoggedIn, null);
        GameObjectUtility.SafeInvoke(callback, null as SocilaNetworkCallbackParams);
    }

    #endregion
}
