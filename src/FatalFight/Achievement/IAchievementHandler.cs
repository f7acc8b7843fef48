using System;
using System.Xml;
using BuffProfiles;

namespace FatalFight.Achievement
{
    /// <summary>
    /// One achievement rule: hears the game events the AchievementController fans out, decides
    /// IsArrived, keeps its state in an Achievement node of the save file and reports the arrival
    /// to the social platform once.
    /// </summary>
    public interface IAchievementHandler
    {
        /// <summary>
        /// Key of the handler in the controller and the Name attribute of its saved node.
        /// </summary>
        string Name { get; }

        bool IsArrived { get; }

        /// <summary>
        /// Set when the state changed since it was last saved.
        /// </summary>
        bool IsDirty { get; }

        bool IsServerSynchronized { get; set; }

        bool IsSocialPlatformSynchronized { get; }

        void Init(AchievementProfileBase profile);

        /// <summary>
        /// The callback gets true only when the arrival was reported now.
        /// </summary>
        void SynchronizeWithSocialPlatform(Action<bool> callback);

        /// <summary>
        /// Returns null when the handler keeps nothing in the save file.
        /// </summary>
        XmlNode CreateNode(XmlDocument document);

        void ReadNode(XmlNode node);

        void CheckArrive();

        void OnLevelStarted();

        void OnLevelComplete();

        void OnCriticalDeath();

        void OnEnemyKilled(Unit killer, Unit victim, Projectile projectile);

        void OnSkillOppened();

        void OnTutorialComplete();

        void OnCharacterMissed();

        void OnCharacterKilled();

        void OnBreakLevelAndRestart();

        void OnBuffStarted(AbstractBuff buff);

        void OnBuffStopped(AbstractBuff buff);

        void OnInstantKill(Unit victim);

        void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject);

        void OnItemEffect(AbstractItemBuff itembuff);

        void OnBoosterChanged();

        void OnWeaponUp(Weapon weapon);
    }
}
