using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game Center profile of the local player. InternalNetworkId starts at -1, and persistence and
/// rename always fail.
/// </summary>
public class GameCenterPlayerProfile : IPlayerProfile
{
    /// <summary>
    /// Filled by GameCenterNetwork.FillFriends. The same list instance is returned by Friends, so
    /// callers see later additions.
    /// </summary>
    private readonly List<IFriendProfile> _friends = new List<IFriendProfile>();

    public GameCenterPlayerProfile(ISocialNetwork parentSocialNetwork, string id, string name, Texture2D image)
    {
        ParentSocialNetwork = parentSocialNetwork;
        // -1 means the internal id has not been assigned. SyncInternalNetworkId never changes it
        // and never calls its callback.
        InternalNetworkId = -1;
        SocialNetworkId = id;
        Name = name;
        ProfileImage = image;
    }

    #region Properties

    /// <summary>
    /// Ид соц. сети.
    /// </summary>
    public string SocialNetworkId { get; set; }

    /// <summary>
    /// Внутренний ид игрока.
    /// </summary>
    public int InternalNetworkId { get; set; }

    /// <summary>
    /// Имя игрока.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Имя сети из которой загружены данные.
    /// </summary>
    public string NetworkName { get; private set; }

    /// <summary>
    /// Изображение профиля.
    /// </summary>
    public Texture2D ProfileImage { get; private set; }

    /// <summary>
    /// Список друзей.
    /// </summary>
    public List<IFriendProfile> Friends
    {
        // Returns the live list rather than a copy.
        get { return _friends; }
    }

    /// <summary>
    /// Родительская социалка.
    /// </summary>
    public ISocialNetwork ParentSocialNetwork { get; private set; }

    /// <summary>
    /// Тип соц. сети.
    /// </summary>
    public SocialNetworkManager.NetworkType NetworkType { get; private set; }

    #endregion

    /// <summary>
    /// API Ид из Фейсбука.
    /// </summary>
    public string FacebookId { get; private set; }

    /// <summary>
    /// API Ид для GooglePlay.
    /// </summary>
    public string GoogleId { get; private set; }

    #region Implementation of IPlayerProfile

    /// <summary>
    /// Сохранить профиль игрока.
    /// </summary>
    public bool SaveData()
    {
        // Game Center profiles are not persisted locally, so SaveData, LoadData and Rename all
        // return false.
        return false;
    }

    /// <summary>
    /// Загрузить профиль игрока.
    /// </summary>
    /// <returns>Результат выполнения.</returns>
    public bool LoadData()
    {
        return false;
    }

    /// <summary>
    /// Переименоваться.
    /// </summary>
    /// <param name="newName">Новое имя.</param>
    /// <returns>Результат работы.</returns>
    public bool Rename(string newName)
    {
        return false;
    }

    /// <summary>
    /// Синхронизировать внутренний ид.
    /// </summary>
    /// <param name="callback">Вызывается по окончании выполнения операции.</param>
    public void SyncInternalNetworkId(Action<IPlayerProfile> callback)
    {

    }

    #endregion

    #region Public methods

    /// <summary>
    /// Добавить друга.
    /// </summary>
    /// <param name="friend">Добавляемый друг.</param>
    public void AddFriend(GameCenterFriend friend)
    {
        _friends.Add(friend);
    }

    #endregion
}
