/*
 * Shows a per-level leaderboard with three tabs: daily, all-time and all-time friends. Start
 * submits the current score when a Scoring instance exists, then requests leaderboard data. The
 * reply callback ArenaDataAction builds a sorted player list for each tab and redraws whichever
 * tab is selected. FillLeaderboard clears the grid and clones the hidden item prefab once per
 * player, highlighting rows that belong to the local player. Tab clicks only redraw from the
 * cached lists, while the Facebook handler logs in and then requests the data again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using static SocialNetworkManager;
using ZentaRia.Utility;
using UniversalLib;
using UnityEngine;

// ReSharper disable once CheckNamespace

internal class Leaderboard : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points to this object, so
    /// destroying an older leaderboard does not unset a newer one.
    /// </summary>
    public static Leaderboard Instance { get; private set; }

    public int LevelIndex;

    public GameObject HighscoresItemPrefab;
    public GameObject LoadingLabel;
    public GameObject ErrorLabel;
    public GameObject FacebookLabel;
    public UIGrid HighscoresGrid;
    public UIScrollView HighscoresScrollView;
    public GameObject DailySwitchContainer;
    public GameObject OverallSwitchContainer;
    public GameObject FriendsSwitchContainer;

    /// <summary>
    /// These per-tab lists stay null until the first reply arrives, and ShowLeaderboard draws
    /// nothing for a null list.
    /// </summary>
    private List<LeaderboardPlayerData> _dailyPlayers;
    private List<LeaderboardPlayerData> _allTimePlayers;
    private List<LeaderboardPlayerData> _friendsAllTimePlayers;

    private LeaderboardType _selectedLeaderboard;
    /// <summary>
    /// The local player's own entry for every type in the reply; FillLeaderboard uses Contains on
    /// this list to decide which row to highlight.
    /// </summary>
    private List<LeaderboardPlayerData> _myDatas;

    /// <summary>
    /// Stays 0 until a reply arrives, and GetAllTimeScoreCoroutine polls for a non-zero value.
    /// </summary>
    private long _allTimeScore;

    private void Awake()
    {
        Instance = this;
        NGUITools.SetActive(ErrorLabel, false);
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private IEnumerator Start()
    {
        HighscoresItemPrefab.SetActive(false);
        // The score submission and data request run one frame after the prefab is hidden.
        yield return null;       

        if (Scoring.Instance != null)
            ServerController.Instance.SetLeaderboardScore((int)Scoring.Instance.Score, LevelIndex);

        ServerController.Instance.GetLeaderboardData(ArenaDataAction, LevelIndex);
    }

    private void ArenaDataAction(LeaderboardDataMessage message)
    {
        // Unity's overloaded == treats a destroyed component as null, so a reply that arrives
        // after this leaderboard is destroyed is ignored.
        if (this == null) return;
        if (message != null)
        {
            _myDatas = message.My.Values.ToList();
            // Indexing My with AllTime throws KeyNotFoundException if the reply has no all-time
            // entry.
            _allTimeScore = message.My[LeaderboardType.AllTime].Score;
            _allTimePlayers = LoadLeaderboard(LeaderboardType.AllTime, message);
            _dailyPlayers = LoadLeaderboard(LeaderboardType.Today, message);
            _friendsAllTimePlayers = LoadLeaderboard(LeaderboardType.AllTimeFriends, message);

            // Redraws the remembered tab, which is the default LeaderboardType value until a tab
            // is clicked.
            ShowLeaderboard(_selectedLeaderboard);
        }
        else
        {
            LoadingLabel.SetActive(false);
            NGUITools.SetActive(ErrorLabel, true);
            Debug.Log("LeaderboardDataMessage message == null");
        }
    }

    public void GetAllTimeScore(Action<long> callback)
    {
        StartCoroutine(GetAllTimeScoreCoroutine(callback));
    }

    private IEnumerator GetAllTimeScoreCoroutine(Action<long> callback)
    {
        // Polls once per frame, so the callback runs on the first frame after a reply has set a
        // non-zero all-time score.
        while (_allTimeScore == 0)
            yield return null;
        
        callback(_allTimeScore);
    }

    /// <summary>
    /// Combines the player's own entry with the nearby players of that type and sorts them by
    /// ascending Position. For example, own position 12 with nearby 10, 11 and 13 gives 10, 11, 12,
    /// 13. Without a Facebook login the friends tab gets an empty list.
    /// </summary>
    private List<LeaderboardPlayerData> LoadLeaderboard(LeaderboardType type, LeaderboardDataMessage message)
    {
        if (!FacebookController.IsLoggedIn && type == LeaderboardType.AllTimeFriends)
            return new List<LeaderboardPlayerData>();
        
        var players = new List<LeaderboardPlayerData>();
        var myData = message.My[type];
        players.Add(myData);
        // Flattens the player lists of every LeaderbordNearer entry whose key equals the requested
        // type.
        players.AddRange(message.LeaderbordNearer.Where(kv => kv.Key == type).SelectMany(kv => kv.Value));

        players.Sort((a, b) => a.Position.CompareTo(b.Position));
        return players;
    }

    private void FillLeaderboard(List<LeaderboardPlayerData> players)
    {
        LoadingLabel.SetActive(false);
        // Removes every earlier row but keeps the prefab, which is itself a child of the grid.
        foreach (Transform child in HighscoresGrid.GetChildList())
            if (child.gameObject != HighscoresItemPrefab)
                NGUITools.Destroy(child.gameObject);

        HighscoresItemPrefab.SetActive(false);
        HighscoresScrollView.ResetPosition();

        // The prefab is enabled only while rows are cloned so the clones start active, then hidden
        // again below so the template itself never shows.
        HighscoresItemPrefab.SetActive(true);
        GameObject myItem = null;
        foreach (var player in players)
        {
            var item = NGUITools.AddChild(HighscoresGrid.gameObject, HighscoresItemPrefab);
            var highscoreItem = item.GetComponent<PlayerHighscoreItem>();

            highscoreItem.PlaceLabel.text = player.Position.ToString();
            // "N0" adds group separators and drops decimals, so 1234567 becomes "1,234,567" in an
            // English culture.
            highscoreItem.ScoreLabel.text = player.Score.ToString("N0");
            long temp;
            // A name that parses as a long gets a prefix, so "12345" is shown as "Player 12345",
            // while other names are shown as they are.
            var playerName = long.TryParse(player.Name, out temp) ? "Player " + player.Name : player.Name;
            if (_myDatas.Contains(player))
            {
                myItem = item;

                highscoreItem.NameLabel.text = Localization.Get("leaderboard_you") + playerName;
                NGUITools.SetActive(highscoreItem.Highlight, true);
            }
            else
            {
                highscoreItem.NameLabel.text = playerName;
                NGUITools.SetActive(highscoreItem.Highlight, false);
            }

            // The icon arrives asynchronously, and the callback writes to the row captured in this
            // loop pass.
            PlayerIconCache.Get(player.PictureURL, tex =>
            {
                highscoreItem.PlayerIcon.mainTexture = tex;
            });
        }

        HighscoresItemPrefab.SetActive(false);
        HighscoresGrid.repositionNow = true;
        HighscoresGrid.Reposition();
        HighscoresScrollView.ResetPosition();
    }

    private void ShowLeaderboard(LeaderboardType type)
    {
        NGUITools.SetActive(OverallSwitchContainer, type == LeaderboardType.AllTime);
        NGUITools.SetActive(DailySwitchContainer, type == LeaderboardType.Today);
        NGUITools.SetActive(FriendsSwitchContainer, type == LeaderboardType.AllTimeFriends);
        // The login prompt appears only on the friends tab while the player is not logged in.
        NGUITools.SetActive(FacebookLabel, type == LeaderboardType.AllTimeFriends && !FacebookController.IsLoggedIn);

        _selectedLeaderboard = type;
        // Any type other than Today or AllTime falls through to the friends list.
        var players = (type == LeaderboardType.Today) ? _dailyPlayers : (type == LeaderboardType.AllTime) ? _allTimePlayers : _friendsAllTimePlayers;
        if (players != null)
            FillLeaderboard(players);
    }

    [UsedImplicitly]
    public void DailyClick()
    {
        ShowLeaderboard(LeaderboardType.Today);
    }

    [UsedImplicitly]
    public void OverallClick()
    {
        ShowLeaderboard(LeaderboardType.AllTime);
    }

    [UsedImplicitly]
    public void FriendsClick()
    {
        ShowLeaderboard(LeaderboardType.AllTimeFriends);
    }

    [UsedImplicitly]
    public void FacebookClick()
    {
        // Does nothing when the player is already logged in. After a successful login, the new
        // reply goes through ArenaDataAction and rebuilds all three tabs. After a failed login,
        // the prompt is shown again.
        if (!FacebookController.IsLoggedIn)
        {
            LoadingLabel.SetActive(true);
            NGUITools.SetActive(FacebookLabel, false);
            _friendsAllTimePlayers = new List<LeaderboardPlayerData>();
            FacebookController.Login(res =>
                                         {
                                             if (FacebookController.IsLoggedIn)
                                             {
                                                 ServerController.Instance.GetLeaderboardData(ArenaDataAction, LevelIndex);
                                                 NGUITools.SetActive(FacebookLabel, false);
                                             }
                                             else
                                             {
                                                 LoadingLabel.SetActive(false);
                                                 NGUITools.SetActive(FacebookLabel, true);
                                             }
                                         });
        }
    }
}
