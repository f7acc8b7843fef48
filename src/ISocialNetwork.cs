/*
 * One social network backend. The capability flags tell callers which features it supports: friend
 * invites, wall posts, a leaderboard, and getting or posting scores. IsLoggedIn and IsLoggingIn
 * expose the login state. Each operation reports completion through an Action taking
 * SocilaNetworkCallbackParams, while the two UI methods return nothing.
 */
using System;

public interface ISocialNetwork {
    IPlayerProfile CurrentPlayer { get; }
    bool IsCanInviteFriends { get; }
    bool IsCanSendToWall { get; }
    bool IsHasLeaderBoard { get; }
    bool IsCanGetScore { get; }
    bool IsCanPostScore { get; }
    string NetworkName { get; }
    bool IsLoggedIn { get; }
    bool IsLoggingIn { get; }
    SocialNetworkManager.NetworkType NetworkType { get; }

    void Login(Action<SocilaNetworkCallbackParams> callback);
    void Logout(Action<SocilaNetworkCallbackParams> callback);
    void SavePlayerData(Action<SocilaNetworkCallbackParams> callback);
    void LoadPlayerData(Action<SocilaNetworkCallbackParams> callback);
    void PostToWall(IWallData wallData, Action<SocilaNetworkCallbackParams> callback);
    void FillPlayerData(Action<SocilaNetworkCallbackParams> callback);
    void FillFriends(Action<SocilaNetworkCallbackParams> callback);
    void StartLoginSequence(Action<SocilaNetworkCallbackParams> callback);
    /// <summary>
    /// Sends the score together with the last level id and the lives count in a single call.
    /// </summary>
    void PublishScores(int score, int lastLevelId, int lives, Action<SocilaNetworkCallbackParams> callback);
    void ShowAchievementsUI();
    void ShowLeaderBoardUI();
    void ReportProgress(string achievementId, Action<SocilaNetworkCallbackParams> callback);
}
