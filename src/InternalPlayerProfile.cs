using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Device-based local profile used when no social network is signed in. The id is always the device
/// identifier.
/// </summary>
public class InternalPlayerProfile : IPlayerProfile
{
    private static InternalPlayerProfile _instance;

    /// <summary>
    /// Defaults: device id, the name "Player", score 0, 5 lives, 0 keys. Score, lives and keys are
    /// accepted but not stored.
    /// </summary>
    public InternalPlayerProfile(ISocialNetwork parentSocialNetwork) : this(parentSocialNetwork, SystemInfo.deviceUniqueIdentifier, "Player", 0, 5, 0)
    { }

    public InternalPlayerProfile(ISocialNetwork parentSocialNetwork, string playerId, string name, int score,
        int livesCount, int keysCount)
    {
        ParentSocialNetwork = parentSocialNetwork;
        InternalNetworkId = -1;
        SocialNetworkId = playerId;
        Name = name;
        // The last constructed instance becomes the one Instance returns.
        _instance = this;
    }

    #region Properties

    /// <summary>
    /// Ид соц. сети.
    /// </summary>
    public string SocialNetworkId
    {
        // Always the device identifier, whatever was passed in. The setter ignores assignments.
        get { return SystemInfo.deviceUniqueIdentifier; }
        set { }
    }

    /// <summary>
    /// Внутренний ид игрока.
    /// </summary>
    public int InternalNetworkId { get; set; }

    /// <summary>
    /// Имя игрока.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Родительская социалка.
    /// </summary>
    public ISocialNetwork ParentSocialNetwork { get; private set; }

    /// <summary>
    /// Изображение профиля.
    /// </summary>
    public Texture2D ProfileImage { get; private set; }

    #endregion

    /// <summary>
    /// Фейсбук ид.
    /// </summary>
    public string FacebookId { get; private set; }

    /// <summary>
    /// Гугл плей ид.
    /// </summary>
    public string GoogleId { get; private set; }

    /// <summary>
    /// Список друзей.
    /// </summary>
    public List<IFriendProfile> Friends
    {
        // A local profile has no friend list. Callers get null, not an empty list.
        get { return null; }
    }

    /// <summary>
    /// Имя сети из которой загружены данные.
    /// </summary>
    public string NetworkName
    {
        get { return ParentSocialNetwork == null ? string.Empty : ParentSocialNetwork.NetworkName; }
    }


    /// <summary>
    /// Тип соц. сети.
    /// </summary>
    public SocialNetworkManager.NetworkType NetworkType
    {
        get
        {
            return ParentSocialNetwork == null
                ? SocialNetworkManager.NetworkType.InternalNetwork
                : ParentSocialNetwork.NetworkType;
        }
    }

    public static InternalPlayerProfile Instance
    {
        // The first access constructs an instance, and that constructor stores itself in
        // _instance, so later calls return the same object.
        get { return _instance ?? new InternalPlayerProfile(null); }
    }

    #region Implementation of IPlayerProfile

    /// <summary>
    /// Сохранить профиль игрока.
    /// </summary>
    public bool SaveData()
    {
        // Needs InGameData.Instance to exist. It only creates and saves progress when none exists,
        // and existing progress is left untouched.
        var progress = InGameData.Instance.Progress;
        if (progress.PlayerProgress == null)
        {
            progress.CreateEmptyProgress();

            // Live data is reset so it matches the newly created empty progress. Without a
            // LiveController this step is skipped.
            if (LiveController.Instance != null)
                LiveController.Instance.ResetInternalData();

            progress.SaveProgress();
        }
        return true;
    }

    /// <summary>
    /// Загрузить профиль игрока.
    /// </summary>
    /// <returns>Результат выполнения.</returns>
    public bool LoadData()
    {
        return true;
    }

    /// <summary>
    /// Переименоваться.
    /// </summary>
    /// <param name="newName">Новое имя.</param>
    /// <returns>Результат работы.</returns>
    public bool Rename(string newName)
    {
        return true;
    }

    /// <summary>
    /// Синхронизировать внутренний ид.
    /// </summary>
    /// <param name="callback">Вызывается по окончании выполнения операции.</param>
    public void SyncInternalNetworkId(Action<IPlayerProfile> callback)
    {
    }

    #endregion
}
