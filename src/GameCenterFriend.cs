using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Friend entry built from a Game Center friend list entry. It only carries id, name and image;
/// every async query answers at once with a default value.
/// </summary>
public class GameCenterFriend : IFriendProfile
{
    public GameCenterFriend(string id, string name, Texture2D image)
    {
        SocialNetworkId = id;
        Name = name;
        ProfileImage = image;
      
        // The log tag reads "Google play friend" even though this is the Game Center type, so
        // filter logs by that tag for both platforms.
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
    /// Синхронизация свойств профиля (подгрузка с сервера очков и проч.).
    /// </summary>
    /// <param name="result">Результат выполнения операции.</param>
    public void SyncProfile(Action<bool> result)
    {
        // There is no server sync for Game Center friends, so this always reports failure (false)
        // at once.
        GameObjectUtility.SafeInvoke(result, false);
    }

    /// <summary>
    /// Подгрузка аватара.
    /// </summary>
    /// <param name="result">Результат выполнения операции.</param>
    public void DownloadProfileImage(Action<Texture2D> result)
    {
        // No avatar download. The constructor image is the only picture, and callers get null
        // here.
        GameObjectUtility.SafeInvoke(result, null as Texture2D);
    }

    /// <summary>
    /// Получить очки по уровню.
    /// </summary>
    /// <param name="levelId">Уровень.</param>
    /// <param name="result">Результат.</param>
    public void GetLevelScore(int levelId, Action<int> result)
    {
        // Per-level scores are not tracked for friends, so this always answers 0.
        GameObjectUtility.SafeInvoke(result, 0);
    }

    #endregion
}
