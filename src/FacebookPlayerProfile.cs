/*
 * Holds a Facebook user's id, name, picture and friends for FacebookNetwork, which fills Friends
 * through AddFriend and reads FacebookId and PictureUrl. Setting PictureUrl starts an avatar
 * download, and ProfileImage is set when that download reports back. The network name and type
 * come from the parent network, and the save, load and rename methods return false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookPlayerProfile : IPlayerProfile
{
	private string _pictureUrl;

	private readonly List<IFriendProfile> _friends = new List<IFriendProfile>();

	private readonly List<IFriendProfile> _invatableFriends = new List<IFriendProfile>();

	public FacebookPlayerProfile(ISocialNetwork parentSocialNetwork)
	{
		ParentSocialNetwork = parentSocialNetwork;
	}

	public FacebookPlayerProfile(ISocialNetwork parentSocialNetwork, string id, string name, string pictureUrl)
		: this(parentSocialNetwork)
	{
		InternalNetworkId = -1;
		SocialNetworkId = id;
		Name = name;
		PictureUrl = pictureUrl;
	}

	public string SocialNetworkId { get; set; }

	public int InternalNetworkId { get; set; }

	public string Name { get; private set; }

	public string NetworkName
	{
		get { return ParentSocialNetwork.NetworkName; }
	}

	public ISocialNetwork ParentSocialNetwork { get; private set; }

	public Texture2D ProfileImage { get; private set; }

	public List<IFriendProfile> Friends
	{
		get { return _friends; }
	}

	public SocialNetworkManager.NetworkType NetworkType
	{
		get { return ParentSocialNetwork.NetworkType; }
	}

	public string FacebookId
	{
		get { return SocialNetworkId; }
	}

	public string GoogleId { get; private set; }

	/// <summary>
	/// Assigning the same URL again starts no second download. ProfileImage is set only in the
	/// download callback, so it stays unset until that callback runs.
	/// </summary>
	public string PictureUrl {
        get { return _pictureUrl;}
        private set
        {
            if(_pictureUrl == value)
                return;
            AvatarDownloader.Download(value, (Texture2D res) =>
                {
                    ProfileImage = res;
                });
            _pictureUrl = value;
        }
    }

	public bool SaveData()
	{
		return false;
	}

	public bool LoadData()
	{
		return false;
	}

	public bool Rename(string newName)
	{
		return false;
	}

	public void SyncInternalNetworkId(Action<IPlayerProfile> callback)
	{
	}

	/// <summary>
	/// Appends without checking for duplicates; FacebookNetwork looks up an existing id before
	/// calling this.
	/// </summary>
	public void AddFriend(FacebookFriend friend)
	{
		_friends.Add(friend);
	}
}
