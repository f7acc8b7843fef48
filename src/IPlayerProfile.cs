/*
 * The player's profile on a social network: ids, names, image, friends and owning network.
 * SaveData, LoadData and Rename report success as a bool, and SyncInternalNetworkId hands the
 * profile back through a callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IPlayerProfile {
    string SocialNetworkId { get; set; }
    int InternalNetworkId { get; set; }
    string Name { get; }
    string NetworkName { get; }
    Texture2D ProfileImage { get; }
    List<IFriendProfile> Friends { get; }
    ISocialNetwork ParentSocialNetwork { get; }
    SocialNetworkManager.NetworkType NetworkType { get; }
    string FacebookId { get; }
    string GoogleId { get; }

    bool SaveData();
    bool LoadData();
    bool Rename(string newName);
    void SyncInternalNetworkId(Action<IPlayerProfile> callback);
}
