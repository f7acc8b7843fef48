using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Friend entry built from a Google Play friend list entry. The avatar and level score queries
/// answer at once with defaults.
/// </summary>
public class GooglePlayFriend : IFriendProfile
{
    public GooglePlayFriend(string id, string name, Texture2D image)
    {
        SocialNetworkId = id;
        Name = name;
        ProfileImage = image;

        Debug.Log(string.Format("[Google play friend] {0}:{1}", id, name));
    }

    #region Implementation of IFriendProfile

    /// <summary>
    /// Ид соционалной сети.
    /// </summary>
    public string SocialNetworkId { get; private set; }

    /// <summary>
    /// Внутренний ид.
    /// </summary>
    public int InternalNetworkId { get; private set; }

    /// <summary>
    /// Имя.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Never assigned here, so it stays null.
    /// </summary>
    public string PictureUrl { get; private set; }

    /// <summary>
    /// Фильтр картинка.
    /// </summary>
    public Texture2D ProfileImage { get; private set; }

    /// <summary>
    /// Список входящих сообщений.
    /// </summary>
    public List<IIncomeGameMessage> IncomeMessagess { get; private set; }

    /// <summary>
    /// Очки.
    /// </summary>
    public int Score { get; private set; }

    /// <summary>
    /// Номер последнего закрытого уровня.
    /// </summary>
    public int LastLevelId { get; private set; }

    /// <summary>
    /// Подгрузка аватара.
    /// </summary>
    public void DownloadProfileImage(Action<Texture2D> result)
    {
        // Always passes null. Only the constructor image is available.
        GameObjectUtility.SafeInvoke(result, null as Texture2D);
    }

    /// <summary>
    /// Очки в бои.
    /// </summary>
    public void GetLevelScore(int levelId, Action<int> result)
    {
        // Always reports 0 for any level.
        GameObjectUtility.SafeInvoke(result, 0);
    }

    #endregion
}
