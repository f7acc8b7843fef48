/*
 * ServerController is a Unity singleton that picks its server addresses from the build profile in
 * Awake, builds one RpcClient from the primary address and asks that client to flush its buffer
 * every frame in Update. Every public game call only queues a named RPC on that client, often with
 * a callback that reads the reply. SynchronizeData runs a coroutine that waits until the client is
 * idle, then queues achievements, data left in encrypted prefs and the player progress, and
 * applies the server's progress with guards against losing entries. In-game currency purchases are
 * charged locally first, then queued for the server, then a sync is scheduled. SteamManager, used
 * only on Steam builds, starts the Steam API once per session, runs its callbacks each frame and
 * shuts it down when the owning instance is destroyed. Awake must run before any other member,
 * because every RPC method depends on the client it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FatalFight.Achievement;
using JetBrains.Annotations;
using UnityEngine;
using UniversalLib;
using UniversalLib.Messages;

public class ServerController : MonoBehaviour
{
    /// <summary>
    /// Chooses which address set Awake applies; only Production also uses the profile's
    /// ServerIndex.
    /// </summary>
    public enum ServerType
    {
        Production,
        Development,
        Local
    }

    public const string LocalServerUrl = "http://localhost:7483/";
    public const string RemoteDebugServerUrl = "http://localhost:7484/";
    public const string DevelopmentServerUrl = "http://203.0.113.10:7483/";
    public const string DevelopmentServerUrlReserv = "http://192.168.186.197:7483/";
    public const string FirstProductionServerUrl = "http://203.0.113.20:7438/";
    public const string SecondProductionServerUrl = "http://203.0.113.20:7484/";
    public const string ThirdProductionServerUrl = "http://203.0.113.20:7300/";
    public const string FourthProductionServerUrl = "http://203.0.113.20:7400/";

    public const string FirstProductionServerUrlReserv = "http://203.0.113.20:7485/";
    public const string SecondProductionServerUrlReserv = "http://203.0.113.20:7486/";
    public const string ThirdProductionServerUrlReserv = "http://203.0.113.20:7301/";
    public const string FourthProductionServerUrlReserv = "http://203.0.113.20:7401/";

    /// <summary>
    /// Encrypted prefs key holding a stored list of purchases; AddLegacyDataToRpc queues each entry
    /// and then deletes the key.
    /// </summary>
    private const string NonSyncedPurchasesKey = "IngameCurrencyPurchases";

    public string ServerUrl { get; private set; }
    /// <summary>
    /// Filled in Awake from the same profile values as ServerUrl, but only ServerUrl is passed to
    /// the RpcClient in this class.
    /// </summary>
    public string ServerUrlReserv { get; private set; }

    /// <summary>
    /// Set in every Awake, so the most recently woken instance wins; OnDestroy clears it only if it
    /// still points to that instance.
    /// </summary>
    public static ServerController Instance { get; private set; }

    /// <summary>
    /// Raised after a successful in-game purchase, after a real purchase's RPC reply arrives, and
    /// at the end of each progress sync reply.
    /// </summary>
    public event Action OnIngameCurrencyChanged;

    /// <summary>
    /// The reachability result is cached in statics for this long, so reads within 15 seconds of
    /// the last check reuse the old value.
    /// </summary>
    private static readonly TimeSpan _internetTestInterval = TimeSpan.FromSeconds(15);
    private RpcClient _rpcClient;
    private static DateTime _lastInternetTestTime;
    private static bool _internetReachable;

    public static bool InternetReachable
    {
        get
        {
            // On the first read _lastInternetTestTime is DateTime.MinValue, so the gap is huge and
            // a check always runs; a read 10 seconds after a check returns the cached flag.
            if ((DateTime.Now - _lastInternetTestTime) > _internetTestInterval)
            {
                _internetReachable = Application.internetReachability != NetworkReachability.NotReachable;
                _lastInternetTestTime = DateTime.Now;
            }

            return _internetReachable;
        }
    }

    private void Awake()
    {
        Instance = this;

        // For Production only indexes 0 to 3 are mapped; any other index logs an error and leaves
        // ServerUrl at whatever it already held, which is null on a fresh instance.
        switch (BuildSettings.AppVersionProfile.Profile.ServerType)
        {
            case ServerType.Production:
                switch (BuildSettings.AppVersionProfile.Profile.ServerIndex)
                {
                    case 0:
                        ServerUrl = FirstProductionServerUrl;
                        break;
                    case 1:
                        ServerUrl = SecondProductionServerUrl;
                        break;
                    case 2:
                        ServerUrl = ThirdProductionServerUrl;
                        break;
                    case 3:
                        ServerUrl = FourthProductionServerUrl;
                        break;
                    default:
                        Debug.LogError("Server setting \"ServerType\" is not correct");
                        break;
                }
                break;

            case ServerType.Development:
                ServerUrl = DevelopmentServerUrl;
                break;

            case ServerType.Local:
                ServerUrl = LocalServerUrl;
                break;
        }

        // Picks the reserve address from the same profile values; Local reuses the local address,
        // and an unmapped production index leaves the reserve unset without a log.
        switch (BuildSettings.AppVersionProfile.Profile.ServerType)
        {
            case ServerType.Production:
                switch (BuildSettings.AppVersionProfile.Profile.ServerIndex)
                {
                    case 0:
                        ServerUrlReserv = FirstProductionServerUrlReserv;
                        break;
                    case 1:
                        ServerUrlReserv = SecondProductionServerUrlReserv;
                        break;
                    case 2:
                        ServerUrlReserv = ThirdProductionServerUrlReserv;
                        break;
                    case 3:
                        ServerUrlReserv = FourthProductionServerUrlReserv;
                        break;
                }
                break;

            case ServerType.Development:
                ServerUrlReserv = DevelopmentServerUrlReserv;
                break;

            case ServerType.Local:
                ServerUrlReserv = LocalServerUrl;
                break;
        }

        // Every RPC method and Update use this client, so it must exist before any of them are
        // called.
        _rpcClient = new RpcClient(ServerUrl);
    }

    private void Update()
    {
        // Runs once per frame; in this class the client's buffer is flushed only here.
        _rpcClient.FlushRpcBuffer();
    }

    public void SynchronizeData(bool syncAchievements, ProgressHandling progressHandling,
        Action<bool> callback = null)
    {
        // The coroutine runs on InGameData's MonoBehaviour rather than on this component, so
        // InGameData.Instance must exist and be active for the sync to proceed.
        InGameData.Instance.StartCoroutine(SyncDataCoroutine(syncAchievements, progressHandling, callback));
    }

    public void TestConnection(Action<bool> callback)
    {
        // The reply object is ignored and only the success flag is passed on; callback is invoked
        // directly, so it must not be null.
        _rpcClient.AddRpcCall("TestConnection", false, null, (success, obj) => callback(success));
    }

    #region IAP and Purchase

    /// <summary>
    /// Returns true when the item is already owned or was paid for, false when the player cannot
    /// afford it. Example: a price of 100 of a consumable with a balance of 80 returns false; with
    /// 150 the balance drops to 50. LegendaryCoin prices are checked against the star count and
    /// never deducted. Prices are read with the dictionary indexer, so a type missing from the
    /// price table throws.
    /// </summary>
    public bool PurchaseForInGameCurrency(IngameCurrencyPurchase type)
    {
        PlayerProgress progress = InGameData.Instance.Progress.PlayerProgress;

        // Owned items return true before any charge or server call, so repeat purchases of them
        // cost nothing.
        if (progress.CustomizeationShopItems.PurchasedItems.Contains(type))
        {
            return true;
        }

        Price price = IngamePrices.Current.Prices[type];

        if ((price.Type != ConsumableType.LegendaryCoin && progress.GetConsumable(price.Type) < price.Value)
            || (price.Type == ConsumableType.LegendaryCoin && (PlayerProgressUtils.StarsCount < price.Value)))
        {
            return false;
        }

        if (price.Type != ConsumableType.LegendaryCoin)
        {
            progress.AddConsumable(price.Type, -price.Value);
        }

        // Types that map to a product are not recorded as owned, so the early return above never
        // applies to them and they can be bought again.
        if (IngamePrices.Current.Products.ContainsKey(type) == false)
        {
            progress.CustomizeationShopItems.PurchasedItems.AddUnique(type);
        }

        Product[] packProducts = null;

        // Only types listed in the map can become pack purchases; anything else, or a map entry
        // with no products found, is queued as a single purchase.
        if (IngamePurchaseToProductTypeMap.Map.ContainsKey(type))
        {
            packProducts =
                PackProductsFinder.GetProductsForPuchase(IngamePurchaseToProductTypeMap.Map[type]);
        }

        if (packProducts != null)
        {
            AddNonSyncedPackPurchase(type, packProducts);
        }
        else
        {
            AddNonSyncedPurchase(type);
        }

        if (OnIngameCurrencyChanged != null)
        {
            OnIngameCurrencyChanged();
        }

        // The local change is saved to the server through a later sync, not here.
        InGameData.Instance.ScheduleSync();

        return true;
    }

    /// <summary>
    /// Registers a store purchase only when it has a non-empty order id and either runs in the
    /// editor or passes the signature check on json and signature. It sends the pack's products
    /// when the product type has a pack, otherwise the single product for the purchase, which may
    /// be null.
    /// </summary>
    public void RegisterRealPurchase(ProductType productType, IngameCurrencyPurchase purchase, string orderId,
        string json, string signature)
    {
        if (String.IsNullOrEmpty(orderId) == false && (Application.isEditor || CryptUtils.IsValidPurchase(json, signature)))
        {
            Debug.Log("Purchase registered");

            Product[] packProducts = PackProductsFinder.GetProductsForPuchase(productType);

            Product product = IngamePrices.Current.Products.ContainsKey(purchase)
                ? IngamePrices.Current.Products[purchase]
                : null;

            string method = packProducts != null ? "RegisterRealPackPurchase" : "RegisterRealPurchase";

            // The currency event fires in the reply callback whether or not the connection
            // succeeded.
            _rpcClient.AddRpcCall(method, true,
                new object[] { productType, purchase, packProducts != null ? (object) packProducts : product, orderId, json, signature }, (conn, resp) =>
                {
                    if (OnIngameCurrencyChanged != null)
                    {
                        OnIngameCurrencyChanged();
                    }
                }, true);
        }
        else
        {
            // The failure log runs the signature check again to show its result next to the order
            // id.
            Debug.Log("Unable to register purchase. " + orderId + " " + json + " " + signature + " " +
                      CryptUtils.IsValidPurchase(json, signature));
        }
    }

    private void AddNonSyncedPackPurchase(IngameCurrencyPurchase type, Product[] products)
    {
        // PurchaseForInGameCurrency already filters out null, so in practice this catches an empty
        // product list, which is logged and not sent.
        if (products == null || products.Length == 0)
        {
            Debug.LogWarning("No products matched for: " + type);
            return;
        }

        // Each call gets a fresh Guid string as its last argument, and the second argument is
        // always null here.
        _rpcClient.AddRpcCall("PurchasePackForInGameCurrency", true,
            new object[] { type, null, products, Guid.NewGuid().ToString() }, null, false);
    }

    private void AddNonSyncedPurchase(IngameCurrencyPurchase type)
    {
        // The record carries a fresh Guid and the current price and product for the type, taken at
        // purchase time.
        ProgressMessage.NonSyncedPurchase purchase = new ProgressMessage.NonSyncedPurchase
        {
            Guid = Guid.NewGuid().ToString(),
            Type = type,
            Price = IngamePrices.Current.Prices[type],
            Product = IngamePrices.Current.Products.ContainsKey(type)
                ? IngamePrices.Current.Products[type]
                : null
        };

        AddNonSyncedPurchase(purchase);
    }

    /// <summary>
    /// Used both for new purchases and for purchases restored from prefs by AddLegacyDataToRpc.
    /// </summary>
    private void AddNonSyncedPurchase(ProgressMessage.NonSyncedPurchase purchase)
    {
        _rpcClient.AddRpcCall("Purchase", true, new object[] { purchase }, null, false);
    }

    #endregion IAP and Purchase

    private IEnumerator SyncDataCoroutine(bool syncAchievements, ProgressHandling progressHandling,
        [CanBeNull] Action<bool> callback)
    {
        // Waiting one frame first means a sync requested during a frame never queues its calls in
        // that same frame.
        yield return null;

        // Holds the sync back until the client reports it is not sending, so these calls are
        // queued only while it is idle.
        while (_rpcClient.IsSendingMessage)
        {
            yield return null;
        }

        if (syncAchievements)
        {
            SyncAchievements();
        }

        // Achievements and stored data are queued before the progress sync call below.
        AddLegacyDataToRpc();

        PlayerProgress sentProgressMessage = InGameData.Instance.Progress.PlayerProgress;
        sentProgressMessage.OnSerializing();
        sentProgressMessage.TryDecryptConsumables();

        _rpcClient.AddRpcCall("SyncPlayerProgress", false, new object[] { sentProgressMessage, progressHandling },
            (isConnected, objData) =>
            {
                // On a failed connection the callback gets false and no local progress, UI or
                // event is touched.
                if (!isConnected)
                {
                    callback.SafeInvoke(false);
                    return;
                }

                PlayerProgress recievedPlayerProgress = (PlayerProgress) objData;
                // A null reply skips replacement but still refreshes lives, stamina, level
                // selectors and the event, and reports true.
                if (recievedPlayerProgress != null)
                {
                    recievedPlayerProgress.OnDeserialized();

                    // Rejects server progress that is null or has fewer entries than local.
                    // Example: 12 local entries against 10 from the server keeps the local
                    // progress.
                    if (recievedPlayerProgress.Progress == null ||
                        recievedPlayerProgress.Progress.Count <
                        InGameData.Instance.Progress.PlayerProgress.Progress.Count)
                    {
                        Debug.LogError("SyncDataCoroutine(): Progress reset prevented. Null check: " +
                                       (recievedPlayerProgress.Progress == null));
                    }
                    else
                    {
                        PlayerProgress progress = InGameData.Instance.Progress.PlayerProgress;
                        // The server object becomes the live progress, and its consumables are
                        // encrypted again before saving.
                        InGameData.Instance.Progress.PlayerProgress = recievedPlayerProgress;
                        InGameData.Instance.Progress.PlayerProgress.TryEncryptConsumables();


                        // The entry count is compared across a save and reload; if the round trip
                        // changes it, the previous local object is put back.
                        int prevLevelCount = InGameData.Instance.Progress.PlayerProgress.Progress.Count;
                        InGameData.Instance.Progress.SaveProgress();
                        InGameData.Instance.Progress.LoadProgress();
                        int curLevelCount = InGameData.Instance.Progress.PlayerProgress.Progress.Count;

                        if (prevLevelCount != curLevelCount)
                        {
                            Debug.LogError("SyncDataCoroutine(): prevLevelCount != curLevelCount, reverting progress");
                            InGameData.Instance.Progress.PlayerProgress = progress;
                        }
                    }
                }

                // Lives and stamina are reloaded only when Global.Instance is absent.
                if (Global.Instance == null)
                {
                    LiveController.Instance.ReloadData(false);
                    StaminaController.Instance.ReloadData();
                }

                // Destroyed Unity objects compare equal to null, so stale selectors in the list
                // are skipped.
                foreach (LevelSelector levelSelector in LevelSelector.AllLevelSelectors)
                {
                    if (levelSelector == null)
                    {
                        continue;
                    }

                    levelSelector.UpdateProgress();
                    Gate gate = levelSelector.GetComponent<Gate>();

                    // Gates that already report open have Open called again after their selector
                    // refreshes.
                    if (gate != null && gate.IsOpened)
                    {
                        gate.Open();
                    }
                }

                if (OnIngameCurrencyChanged != null)
                {
                    OnIngameCurrencyChanged();
                }

                callback.SafeInvoke(true);
            }, true, true);
    }

    /// <summary>
    /// Handles three prefs keys the same way: each stored entry is queued as its own RPC, then the
    /// key is deleted. The delete comes after the loop, so an exception while queuing leaves the
    /// stored list in place.
    /// </summary>
    private void AddLegacyDataToRpc()
    {
        if (EncryptedPlayerPrefs.HasKey("LevelCompleteData"))
        {
            List<ProgressMessage.LevelCompleteData> completes =
                EncryptedPlayerPrefs.GetOrCreateList<ProgressMessage.LevelCompleteData>("LevelCompleteData");
            foreach (ProgressMessage.LevelCompleteData complete in completes)
            {
                LevelComplete(complete);
            }

            EncryptedPlayerPrefs.DeleteKey("LevelCompleteData");
        }

        if (EncryptedPlayerPrefs.HasKey(NonSyncedPurchasesKey))
        {
            List<ProgressMessage.NonSyncedPurchase> purchases =
                EncryptedPlayerPrefs.GetOrCreateList<ProgressMessage.NonSyncedPurchase>(NonSyncedPurchasesKey);
            foreach (ProgressMessage.NonSyncedPurchase complete in purchases)
            {
                AddNonSyncedPurchase(complete);
            }

            EncryptedPlayerPrefs.DeleteKey(NonSyncedPurchasesKey);
        }

        if (EncryptedPlayerPrefs.HasKey("LiveLostData"))
        {
            List<ProgressMessage.UsedConsumable> lostDatas =
                EncryptedPlayerPrefs.GetOrCreateList<ProgressMessage.UsedConsumable>("LiveLostData");
            foreach (ProgressMessage.UsedConsumable lostData in lostDatas)
            {
                UseConsumable(lostData);
            }

            EncryptedPlayerPrefs.DeleteKey("LiveLostData");
        }
    }

    public void LevelComplete(ProgressMessage.LevelCompleteData lcd)
    {
        _rpcClient.AddRpcCall("LevelComplete", true, new object[] { lcd }, null, false);
    }

    public void SyncAchievements()
    {
        // Sends the local achievement file; on success the reply is saved back, and a reply that
        // is not a string is saved as null.
        _rpcClient.AddRpcCall("SyncAchievements", false, new object[] { AchievementController.Instance.LoadDataFile() },
            (conn, res) =>
            {
                if (conn)
                {
                    string data = res as string;
                    AchievementController.Instance.SaveDataFile(data, null);
                }
            }, true, true);
    }

    public void UseConsumable(ProgressMessage.UsedConsumable consumable)
    {
        _rpcClient.AddRpcCall("UseConsumable", true, new object[] { consumable }, null, false);
    }

    public void UploadEquippedItems()
    {
        CustomizationShopItems items = InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems;
        // Sends the equipped item lists and the current character from the live progress as they
        // are at call time.
        _rpcClient.AddRpcCall("UpdateEquippedItems", false,
            new object[] { items.EquipedItems, items.EquipedCharacterItems, items.CurrentChatacter }, null, false);
    }

    public void UnlockCustomizationItem(IngameCurrencyPurchase purchase)
    {
        CustomizationShopItems items = InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems;
        // Only the purchase value is sent; no local state changes here.
        _rpcClient.AddRpcCall("UnlockCustomizationItem", true, new object[] { purchase }, null, false);
    }

    public void ResetProgress()
    {
        _rpcClient.AddRpcCall("ResetProgress", false, null);
    }

    /// <summary>
    /// The callback is marked not-null and is invoked directly, and the reply is cast to
    /// PlayerProgressBase even when the connection failed.
    /// </summary>
    public void GetActiveServerProgress([NotNull] Action<bool, PlayerProgressBase> callback)
    {
        _rpcClient.AddRpcCall("GetActiveServerProgress", false, null,
            (conn, progress) => callback(conn, (PlayerProgressBase) progress));
    }

    private void OnDestroy()
    {
        // A newer instance that has already replaced Instance is left in place.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    #region LeaderBoards
    public void SetLeaderboardScore(long score, int level = 0)
    {
        // Integer division takes one off for every full 11 levels before the level is sent.
        // Example: 10 stays 10, 11 becomes 10, 22 becomes 20.
        level -= level / 11;
        Debug.Log("Set score " + score + " for level " + level);

        _rpcClient.AddRpcCall("SetLeaderboardScore", true,
            new object[] { score, GetFacebookFriends(), level }, null, false);
    }

    public void GetLeaderboardData(Action<LeaderboardDataMessage> callback, int level = 0)
    {
        // The same level adjustment as SetLeaderboardScore, so both calls use the same level
        // value.
        level -= level / 11;
        _rpcClient.AddRpcCall("GetLeaderboardData", false, new object[] { GetFacebookFriends(), level },
            (succ, res) => callback.SafeInvoke((LeaderboardDataMessage) res), false);
    }
    #endregion

    #region Social networks 
    public void SendFacebookUserData(string facebookID, string name, string pictureURL)
    {
        _rpcClient.AddRpcCall("SetFacebookData", true, new object[] { facebookID, name, pictureURL }, null, false);
    }

    public void SendGooglePlayUserData(string googlePlayID, string name)
    {
        _rpcClient.AddRpcCall("SetGooglePlayData", true, new object[] { googlePlayID, name }, null, false);
    }

    public void SendGameCenterUserData(string gameCenterId, string name)
    {
        _rpcClient.AddRpcCall("SetGameCenterData", true, new object[] { gameCenterId, name }, null, false);
    }

    public void FBFriendToAward(Action<FriendAwards> callback)
    {
        // The callback gets null when the reply is not a FriendAwards; a null callback is skipped.
        _rpcClient.AddRpcCall("FBFriendToAward", false, new object[] { GetFacebookFriends() },
            (succ, res) =>
            {
                if (callback != null)
                {
                    callback(res as FriendAwards);
                }
            });
    }

    private String[] GetFacebookFriends()
    {
        // Returns an empty array when there is no controller or no current player, otherwise the
        // friends' network ids in list order.
        string[] result = SocialNetworkManager.FacebookController != null && SocialNetworkManager.FacebookController.CurrentPlayer != null
            ?  SocialNetworkManager.FacebookController.CurrentPlayer.Friends.Select(friend => friend.SocialNetworkId).ToArray()
            : new string[0];

        return result;
    }

    public void RateGame()
    {
        _rpcClient.AddRpcCall("RateGame", true);
    }
    #endregion

    public void GetFriendProgress(Action<Dictionary<int, string[]>> callback)
    {
        _rpcClient.AddRpcCall("GetFriendProgress", false, null,
            (conn, res) =>
            {
                // The callback is called even on failure, with null whenever the reply is not this
                // dictionary type, and it must not be null.
                Dictionary<int, string[]> response = res as Dictionary<int, string[]>;
                callback(response);
            });
    }

    public void SetOneSignalID(string id)
    {
        _rpcClient.AddRpcCall("SetOneSignalID", false, new object[] { id });
    }

    public void GetUtcTime(Action<DateTime> callback)
    {
        // Local time is used only to measure the round trip, not as a time value.
        DateTime requestTime = DateTime.Now;

        _rpcClient.AddRpcCall("GetUtcTimeTicks", false, null, (conn, res) =>
        {
            if (!conn)
            {
                return;
            }

            TimeSpan roundtripTime = DateTime.Now - requestTime;
            DateTime serverTime = new DateTime((long) res);
            // The estimate adds half the round trip to the server's ticks. Example: a reply that
            // takes 400 ms yields server time plus 200 ms. On a failed connection the callback is
            // never called.
            callback.SafeInvoke(serverTime + new TimeSpan(roundtripTime.Ticks / 2));
        });
    }

    public void GetAdInterval(Action<int> callback)
    {
        _rpcClient.AddRpcCall("GetAdInterval", false, null,
            (conn, res) =>
            {
                if (conn)
                {
                    callback((int) res);
                }
                else
                {
                    // A failed connection falls back to an interval of 1.
                    callback(1);
                }
            }, false, true);
    }

    public void SendFeedback(string subject, string body)
    {
        _rpcClient.AddRpcCall("SendFeedback", true, new object[] {subject, body});
    }
}

#region Steamworks

namespace FatalFight
{
    using System.Text;

    using UnityEngine;

    using Steamworks;

    /// <summary>
    /// Unity refuses a second SteamManager on the same GameObject; duplicates on other objects are
    /// handled in Awake.
    /// </summary>
    [DisallowMultipleComponent]
    class SteamManager : MonoBehaviour
    {
        public static SteamManager Instance { get; private set; }

        /// <summary>
        /// Reads the flag through Instance, so it may only be read while an instance exists.
        /// </summary>
        public static bool Initialized
        {
            get { return Instance._initialized; }
        }

        /// <summary>
        /// Holds the return value of the stats request made in LoadData.
        /// </summary>
        public static bool StatLoaded = false;
        
        /// <summary>
        /// Static, so it survives destroyed instances and blocks a second API start anywhere in the
        /// session.
        /// </summary>
        private static bool _everInialized = false;
        private bool _initialized;
        /// <summary>
        /// Keeping the delegate in a field holds a managed reference while the native side uses it,
        /// so the garbage collector cannot collect it.
        /// </summary>
        private SteamAPIWarningMessageHook_t _steamAPIWarningMessageHook;

        private static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
        {
            Debug.LogWarning(pchDebugText);
        }

        /// <summary>
        /// Does nothing on non-Steam builds; otherwise adding the component runs its Awake at once.
        /// </summary>
        public static void Init()
        {
            if (BuildSettings.AppVersionProfile.IsSteam)
            {
                InGameData.Instance.gameObject.AddComponent<SteamManager>();
            }
        }
        
        void Awake()
        {
            if (BuildSettings.AppVersionProfile.IsSteam)
            {
                // A later copy removes its own GameObject and stops, leaving the first instance in
                // charge.
                if (Instance != null)
                {
                    Destroy(gameObject);
                    return;
                }

                Instance = this;

                // Throws even if the earlier instance has since been destroyed, because the flag
                // is static.
                if (_everInialized)
                {
                    throw new System.Exception(
                        "Tried to Initialize the SteamAPI twice in one session!");
                }

                // Keeps the manager across scene loads so the API stays up for the whole session.
                DontDestroyOnLoad(gameObject);

                // Both version checks only log; initialization goes on either way.
                if (!Packsize.Test())
                {
                    Debug.LogError(
                        "[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.",
                        this);
                }

                if (!DllCheck.Test())
                {
                    Debug.LogError(
                        "[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.",
                        this);
                }

                try
                {
                    // A true result quits the application before any initialization is attempted.
                    if (SteamAPI.RestartAppIfNecessary(AppId_t.Invalid))
                    {
                        Application.Quit();
                        return;
                    }
                }
                catch (System.DllNotFoundException e)
                {
                    Debug.LogError(
                        "[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" +
                        e, this);
                    Application.Quit();
                    return;
                }

                // Failure quits the application, so the code after this only runs with a started
                // API.
                _initialized = SteamAPI.Init();
                if (!_initialized)
                {
                    Debug.LogError(
                        "[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.",
                        this);
                    Application.Quit();
                    return;
                }

                // Set only after a successful start, so the twice-in-a-session guard is tied to a
                // real initialization.
                _everInialized = true;

                LoadData();
            }
        }

        private void LoadData()
        {
            // StatLoaded reflects only whether the request was issued, as returned by the call.
            StatLoaded = SteamUserStats.RequestCurrentStats();
            if (!StatLoaded)
            {
                Debug.LogWarning("Steam stats not loaded");
            }
        }

        // This should only ever get called on first load and after an Assembly reload, You should never Disable the Steamworks Manager yourself.
        void OnEnable()
        {
            // Restores Instance when it is null while this component is enabled, for example after
            // statics are cleared.
            if (Instance == null)
            {
                Instance = this;
            }

            // The warning hook is installed only after a successful start, and at most once per
            // instance.
            if (!_initialized)
            {
                return;
            }

            if (_steamAPIWarningMessageHook == null)
            {
                // Set up our callback to recieve warning messages from Steam.
                // You must launch with "-debug_steamapi" in the launch args to recieve warnings.
                _steamAPIWarningMessageHook = SteamAPIDebugTextHook;
                SteamClient.SetWarningMessageHook(_steamAPIWarningMessageHook);
            }
        }

        // OnApplicationQuit gets called too early to shutdown the SteamAPI because it's possible for other MonoBehaviors to get OnDestroy() called afterwards.
        // Because of that, we just Shutdown from OnDestroy().
        void OnDestroy()
        {
            // Copies that never became Instance, such as duplicates removed in Awake, return here
            // and never shut the API down.
            if (Instance != this)
            {
                return;
            }

            Instance = null;

            if (!_initialized)
            {
                return;
            }

            SteamAPI.Shutdown();
            // Clearing the flag stops Update from running callbacks after shutdown.
            _initialized = false;
        }

        void Update()
        {
            // Callbacks are never run before a successful start or after shutdown.
            if (!_initialized)
            {
                return;
            }

            // Run Steam client callbacks
            SteamAPI.RunCallbacks();
        }
    }
}

#endregion
