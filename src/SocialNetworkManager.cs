using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniversalLib.Messages;
using UnityEngine;

public class SocialNetworkManager
{
    private static SocialNetworkManager _instance;
    IPlayerProfile _prevInternalPlayerProfile;

    private readonly NetworkState[] _networkStates = new NetworkState[4];
    private readonly IPlayerProfile[] _socialNetworkProfiles = new IPlayerProfile[4];
    private readonly HashSet<ILoginStateListener> _loginStateListeners = new HashSet<ILoginStateListener>();

    public NetworkState[] NetworkStates
    {
        get { return _networkStates; }
    }

    public static SocialNetworkManager Instance
    {
        get { return _instance ?? (_instance = new SocialNetworkManager()); }
    }

    public static ISocialNetwork InternalSocialNetworkController
    {
        get { return SocialNetworks[(int) NetworkType.InternalNetwork] ?? (SocialNetworks[(int) NetworkType.InternalNetwork] = new InternalSocialNetwork()); }
    }

    public static FacebookNetwork FacebookController
    {
		get { return SocialNetworks[(int) NetworkType.Facebook] as FacebookNetwork ?? (SocialNetworks[(int) NetworkType.Facebook] = new FacebookNetwork()) as FacebookNetwork; }
    }

    public static ISocialNetwork GooglePlayController
    {
        get { return SocialNetworks[(int) NetworkType.GooglePlay] ?? (SocialNetworks[(int) NetworkType.GooglePlay] = new GooglePlayNetwork()); }
    }

    public static ISocialNetwork GameCenterController
    {
        get { return SocialNetworks[(int) NetworkType.GameCenter] ?? (SocialNetworks[(int) NetworkType.GameCenter] = new GameCenterNetwork()); }
    }

    public static ISocialNetwork PlatformSocialController
    {
        get
        {
            #if UNITY_IOS && !UNITY_EDITOR
            return GameCenterController;
            #endif
            return GooglePlayController;
        }
    }

    private static readonly ISocialNetwork[] SocialNetworks = new ISocialNetwork[4];

    public enum NetworkType
    {
        InternalNetwork,
        Facebook,
        GooglePlay,
        GameCenter
    }

    public enum NetworkState
    {
        LoggedOut,
        LoggingIn,
        LoggedIn
    }

    public void PublishGlobalScore(int score, int lastLevelId, int lives)
    {
        if (GooglePlayController.IsLoggedIn)
        {
            GooglePlayController.PublishScores(score, lastLevelId, lives, LogError);
        }
    }

    private static void LogError(SocilaNetworkCallbackParams cbParams)
    {
        if (cbParams == null)
            return;

        Debug.Log(string.Format("[Social network error] {0}: {1}", cbParams.Error, cbParams.Message));
    }

    private void RestoreLoginState(System.Action<SocilaNetworkCallbackParams> callback, SocilaNetworkCallbackParams cbParams = null)
    {
        if (Global.Instance != null)
        {
            GameObjectUtility.SafeInvoke(callback, cbParams);
            

            return;
        }
        
        ISocialNetwork networkToLoginTo = null;
        
        var prevLoggedInToGooglePlay = false;

        prevLoggedInToGooglePlay = PlayerPrefs.GetInt("LoggedToGooglePlay", 1) == 1;
        networkToLoginTo = GooglePlayController;

        var hasNetworkToRestoreTo = false;

        if (prevLoggedInToGooglePlay && networkToLoginTo != null)
        {
            hasNetworkToRestoreTo = true;
            networkToLoginTo.Login(gcb => { GameObjectUtility.SafeInvoke(callback, gcb); });
        }

        if (PlayerPrefs.GetInt("LoggedToFacebook") != 0)
        {
            hasNetworkToRestoreTo = true;
            InGameData.Instance.StartCoroutine(DelayedFacebookInit(callback));
        }

        if (!hasNetworkToRestoreTo)
            GameObjectUtility.SafeInvoke(callback, cbParams);

        FacebookController.RestoreLoginState();
    }

    IEnumerator DelayedFacebookInit(System.Action<SocilaNetworkCallbackParams> callback)
    {
        int frame = 0;
        while (frame < 30)
        {
            yield return null;
            ++frame;
        }
		
        yield return new WaitForSeconds (1.0F);
		
        FacebookController.Login(fcb =>
            {
                StoreLoginState();
                GameObjectUtility.SafeInvoke(callback, fcb);
            });
    }
    
    public static void StoreLoginState()
    {
        StoreFacebookInstantState(FacebookController.IsLoggedIn);
    }

    public static void StoreGooglePlayLoginState(bool? loggedIn = null)
    {
        var b = loggedIn == null ? GooglePlayController.IsLoggedIn : loggedIn.Value;
        PlayerPrefs.SetInt("LoggedToGooglePlay", b ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static void StoreGameCenterLoginState()
    {
    }

    public static void StoreFacebookInstantState(bool loggedIn)
    {
        PlayerPrefs.SetInt("LoggedToFacebook", loggedIn ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void OnNetworkStateChanged(NetworkType networkType, NetworkState networkState, System.Action<SocilaNetworkCallbackParams> callback)
    {
        Debug.Log("~~~ OnNetworkStateChanged(" + networkType + ", " + networkState + ")");
        _networkStates[(int) networkType] = networkState;
        foreach (var loginStateListener in _loginStateListeners)
        {
            loginStateListener.OnNetworkStateChanged(networkType, networkState);
        }
        
        GameObjectUtility.SafeInvoke(callback, null);
        if (networkType == NetworkType.GameCenter)
        {
            StoreGameCenterLoginState();
        }
    }

    public void AddLoginStateListener(ILoginStateListener listener)
    {
        _loginStateListeners.Add(listener);
    }
    
    public void RemoveLoginStateListener(ILoginStateListener listener)
    {
        _loginStateListeners.Remove(listener);
    }

    public void Init(System.Action<SocilaNetworkCallbackParams> callback)
    {
        InternalSocialNetworkController.Login(cb => { RestoreLoginState(callback); });
    }

    public IFriendProfile FindFriendById(int id)
    {
        foreach (var playerSocProfile in _socialNetworkProfiles.Where(x => x != null && x.Friends != null && x.Friends.Any()))
        {
            var f = playerSocProfile.Friends.FirstOrDefault(x => x.InternalNetworkId == id);
            if (f != null)
                return f;
        }

        return null;
    }

    public bool GetUserIds(RpcMessage message)
    {
        if (SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer == null)
            return false;

        message.BundleVersion = BuildSettings.AppVersionProfile.Profile.BundleVersion;
        message.DevicePlatform = BuildSettings.AppVersionProfile.Profile.ServerPlatform;

        var result = false;

        message.DeviceId = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer.SocialNetworkId;
        result = true;

        if (SocialNetworkManager.GooglePlayController != null && SocialNetworkManager.GooglePlayController.CurrentPlayer != null)
        {
            message.GoogleId = SocialNetworkManager.GooglePlayController.CurrentPlayer.SocialNetworkId;
            result = true;
        }

        result &= SocialNetworkManager.FacebookController.StateRestored;
        if (SocialNetworkManager.FacebookController.StateRestored && SocialNetworkManager.FacebookController.CurrentPlayer != null)
        {
            message.FacebookId = SocialNetworkManager.FacebookController.CurrentPlayer.SocialNetworkId;
            result = true;
        }

        return result;
    }
}
