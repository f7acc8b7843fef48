/*
 * Read-only view of a friend: network ids, name, score, last level and incoming messages, with the
 * profile image and per-level score delivered through callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IFriendProfile {
    string SocialNetworkId { get; }
    int InternalNetworkId { get; }
    string Name { get; }
    Texture2D ProfileImage { get; }
    List<IIncomeGameMessage> IncomeMessagess { get; }
    int Score { get; }
    int LastLevelId { get; }

    void DownloadProfileImage(Action<Texture2D> result);
    void GetLevelScore(int levelId, Action<int> result);
}
