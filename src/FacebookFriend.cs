/*
 * Holds one social-network friend's profile data and caches that friend's avatar.
 * DownloadProfileImage queues callers while a single AvatarDownloader request is pending, then
 * gives the texture to every queued caller and keeps it in ProfileImage, so later calls return at
 * once. InviteSent reads and writes a list of invited ids kept in the player's saved progress.
 */
using System;
using System.Collections.Generic;
using UniversalLib;
using UnityEngine;

public class FacebookFriend : IFriendProfile
{
    public bool GameInstalled;
    public bool Invitable;
    private bool _isAvatarDownloading;
    private readonly Dictionary<int, int> _levelScores = new Dictionary<int, int>();
    private readonly LinkedList<Action<Texture2D>> _downloadAvetarResponses = new LinkedList<Action<Texture2D>>();

    public string SocialNetworkId { get; set; }
    public int InternalNetworkId { get; set; }
    public string Name { get; set; }
    public Texture2D ProfileImage { get; set; }

    public string PictureUrl { get; set; }
    public List<IIncomeGameMessage> IncomeMessagess { get; set; }

    public int Score { get; set; }

    public int LastLevelId { get; set; }

    public bool InviteSent
    {
        get { return InGameData.Instance.Progress.PlayerProgress.InvitedFacebookFriendsIds.Contains(SocialNetworkId); }
        // The setter only adds the id and skips duplicates; it never removes one, so assigning
        // false has no effect.
        set
        {
            List<string> invited = InGameData.Instance.Progress.PlayerProgress.InvitedFacebookFriendsIds;
            if (!invited.Contains(SocialNetworkId))
            {
                invited.Add(SocialNetworkId);
            }
        }
    }

    public void DownloadProfileImage(Action<Texture2D> result)
    {
        if (ProfileImage != null)
        {
            result.SafeInvoke(ProfileImage);
            return;
        }
        // The caller is queued before the busy check, so callers arriving during a pending
        // download receive the same result.
        _downloadAvetarResponses.AddLast(result);
        if(_isAvatarDownloading)
        {
            return;
        }
        _isAvatarDownloading = true;
        AvatarDownloader.Download(PictureUrl, delegate(Texture2D texture)
        {
            _isAvatarDownloading = false;
            foreach (Action<Texture2D> downloadAvetarResponse in _downloadAvetarResponses)
            {
                downloadAvetarResponse.SafeInvoke(texture);
            }
            // A null texture leaves ProfileImage null, so the next call starts a new download.
            ProfileImage = texture;
            _downloadAvetarResponses.Clear();
        });

    }

    public void GetLevelScore(int levelId, Action<int> result)
    {
    }
}
