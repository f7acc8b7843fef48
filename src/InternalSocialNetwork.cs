/*
 * Implements ISocialNetwork as a local network. Login builds a player profile keyed by the saved
 * player id, or by the device identifier when there is none. It then loads that profile's stored
 * data, or saves a fresh copy, and reports LoggedIn to SocialNetworkManager, which records the
 * state, notifies listeners and runs the callback. Invites, wall posts and friend fetches pass
 * null to the callback through GameObjectUtility.SafeInvoke. AskForLive, AskForKeys and
 * InviteToGame hand back an error object instead.
 */
using System.Collections.Generic;
using UniversalLib.Messages;
using UnityEngine;

using Debug = FFDebug;

public class InternalSocialNetwork : ISocialNetwork
{
    public InternalSocialNetwork()
    {
    }

    public IPlayerProfile CurrentPlayer { get; private set; }

    public bool IsCanInviteFriends
    {
        get { return false; }
    }

    public bool IsCanSendToWall
    {
        get { return false; }
    }

    public bool IsHasLeaderBoard
    {
        get { return true; }
    }

    public bool IsCanGetScore
    {
        get { return true; }
    }

    public bool IsCanPostScore
    {
        get { return true; }
    }

    public string NetworkName
    {
        get { return "Internal"; }
    }

    /// <summary>
    /// A profile that exists but has an InternalNetworkId of 0 or below still counts as logged out,
    /// so calling Login alone is not enough to make this true.
    /// </summary>
    public bool IsLoggedIn
    {
        get { return CurrentPlayer != null && CurrentPlayer.InternalNetworkId > 0; }
    }

    /// <summary>
    /// Set to true by Login and to false by Logout; Login itself never clears it.
    /// </summary>
    public bool IsLoggingIn { get; private set; }

    public SocialNetworkManager.NetworkType NetworkType
    {
        get { return SocialNetworkManager.NetworkType.InternalNetwork; }
    }

    public void Login(System.Action<SocilaNetworkCallbackParams> callback)
    {
        IsLoggingIn = true;

        // Fallback id, used when no saved player progress is available.
        string id = SystemInfo.deviceUniqueIdentifier;
        
        // A player id stored in progress takes precedence over the device id, so the profile
        // follows the saved progress rather than the hardware.
        if (InGameData.Instance != null && InGameData.Instance.Progress.PlayerProgress != null)
            id = InGameData.Instance.Progress.PlayerProgress.PlayerId;

        CurrentPlayer = new InternalPlayerProfile(this, id, "Player", 0, 5, 0);
        // If no stored data could be loaded for this id, the new default profile is saved at once
        // so that later loads find it.
        if (!CurrentPlayer.LoadData())
        {
            CurrentPlayer.SaveData();
        }

        // LoggedIn is reported whatever the load result was.
        SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.InternalNetwork,
            SocialNetworkManager.NetworkState.LoggedIn, callback);
    }

    /// <summary>
    /// Only resets the logging-in flag and reports LoggedOut. CurrentPlayer is kept, so IsLoggedIn
    /// can still be true afterwards.
    /// </summary>
    public void Logout(System.Action<SocilaNetworkCallbackParams> callback)
    {
        IsLoggingIn = false;

        SocialNetworkManager.Instance.OnNetworkStateChanged(SocialNetworkManager.NetworkType.InternalNetwork,
            SocialNetworkManager.NetworkState.LoggedOut, callback);
    }

    /// <summary>
    /// Saves only when a profile exists, which means after Login. The callback runs with null
    /// either way.
    /// </summary>
    public void SavePlayerData(System.Action<SocilaNetworkCallbackParams> callback)
    {
        if (CurrentPlayer != null)
        {
            CurrentPlayer.SaveData();
        }

        GameObjectUtility.SafeInvoke(callback, null);
    }

    public void LoadPlayerData(System.Action<SocilaNetworkCallbackParams> callback)
    {
        if (CurrentPlayer != null)
        {
            CurrentPlayer.LoadData();
        }

        GameObjectUtility.SafeInvoke(callback, null);
    }

    /// <summary>
    /// These operations have no internal counterpart, so they complete at once with a null result.
    /// </summary>
    public void InviteFriends(System.Action<SocilaNetworkCallbackParams> callback)
    {
        GameObjectUtility.SafeInvoke(callback, null);
    }

    public void PostToWall(IWallData wallData, System.Action<SocilaNetworkCallbackParams> callback)
    {
        GameObjectUtility.SafeInvoke(callback, null);
    }

    public void FillPlayerData(System.Action<SocilaNetworkCallbackParams> callback)
    {
        GameObjectUtility.SafeInvoke(callback, null);
    }

    public void FillFriends(System.Action<SocilaNetworkCallbackParams> callback)
    {
        GameObjectUtility.SafeInvoke(callback, null);
    }

    public void StartLoginSequence(System.Action<SocilaNetworkCallbackParams> callback)
    {
    }

    public void PublishScores(int score, int lastLevelId, int lives, System.Action<SocilaNetworkCallbackParams> callback)
    {

    }

    /// <summary>
    /// Without a callback the call does nothing. Otherwise the caller gets a non-empty Error, which
    /// marks the request as unsupported here.
    /// </summary>
    public void AskForLive(System.Action<SocilaNetworkCallbackParams> callback)
    {
        if (callback == null)
            return;

        var cbParams = new SocilaNetworkCallbackParams();
        cbParams.Error = "InternalSocialNetwork AskForLive error";
        cbParams.Message = "No implementation";

        callback(cbParams);
    }

    public void AskForKeys(System.Action<SocilaNetworkCallbackParams> callback)
    {
        if (callback == null)
            return;

        var cbParams = new SocilaNetworkCallbackParams();
        cbParams.Error = "InternalSocialNetwork AskForKeys error";
        cbParams.Message = "No implementation";

        callback(cbParams);
    }

    public void InviteToGame(System.Action<SocilaNetworkCallbackParams> callback, IEnumerable<string> exclude)
    {
        if (callback == null)
            return;

        var cbParams = new SocilaNetworkCallbackParams();
        cbParams.Error = "InternalSocialNetwork InviteToGame error";
        cbParams.Message = "No implementation";

        callback(cbParams);
    }

    public void ShowAchievementsUI()
    {

    }

    public void ShowLeaderBoardUI()
    {
       
    }

    /// <summary>
    /// Achievement reports complete immediately with a null result and store nothing.
    /// </summary>
    public void ReportProgress(string achievementId, System.Action<SocilaNetworkCallbackParams> callback)
    {
        GameObjectUtility.SafeInvoke(callback, null);
    }
}
