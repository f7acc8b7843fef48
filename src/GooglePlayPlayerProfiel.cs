using System;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Google Play profile of the local player. Name, id and image come from Social.localUser when the
/// profile is built.
/// </summary>
public class GooglePlayPlayerProfiel : IPlayerProfile
{
    private readonly List<IFriendProfile> _friends = new List<IFriendProfile>();

    public GooglePlayPlayerProfiel(ISocialNetwork parentSocialNetwork, string id, string name, Texture2D image)
    {
        ParentSocialNetwork = parentSocialNetwork;
        // -1 means no internal id. SyncInternalNetworkId never assigns one.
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
    public string NetworkName
    {
        // Reads through ParentSocialNetwork, so a null parent throws here and in NetworkType.
        get { return ParentSocialNetwork.NetworkName; }
    }

    /// <summary>
    /// Родительская социалка.
    /// </summary>
    public ISocialNetwork ParentSocialNetwork { get; private set; }

    /// <summary>
    /// Изображение профиля.
    /// </summary>
    public Texture2D ProfileImage { get; private set; }

    /// <summary>
    /// Список друзей.
    /// </summary>
    public List<IFriendProfile> Friends
    {
        // Returns the live list that GooglePlayNetwork.FillFriends appends to.
        get { return _friends; }
    }

    /// <summary>
    /// Тип соц. сети.
    /// </summary>
    public SocialNetworkManager.NetworkType NetworkType
    {
        get { return ParentSocialNetwork.NetworkType; }
    }

    #endregion

    /// <summary>
    /// API Ид из Фейсбука.
    /// </summary>
    public string FacebookId { get; private set; }

    /// <summary>
    /// API Ид для GooglePlay.
    /// </summary>
    public string GoogleId { get { return SocialNetworkId; } }

    #region Implementation of IPlayerProfile

    /// <summary>
    /// Сохранить профиль игрока.
    /// </summary>
    public bool SaveData()
    {
        // Google Play profiles are not persisted locally, so SaveData, LoadData and Rename all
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
    public void AddFriend(GooglePlayFriend friend)
    {
        _friends.Add(friend);
    }

    #endregion
}
