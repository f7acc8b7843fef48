using System;
using System.Xml;
using BuffProfiles;
using BuildSettings;

namespace FatalFight.Achievement
{
    /// <summary>
    /// Registered without a profile on every platform. Steam unlocks its achievements from the
    /// store stats, so this handler never arrives and saves nothing; on Steam builds it makes every
    /// handler write its stats again once the Steam stats are loaded and after each completed
    /// level, so stats restored from the save file reach Steam.
    /// </summary>
    public class SteamOnly : IAchievementHandler
    {
        private bool _isStatsPushed;

        public string Name
        {
            get { return "Steam"; }
        }

        public bool IsArrived
        {
            get { return false; }
        }

        public bool IsDirty
        {
            get { return false; }
        }

        public bool IsServerSynchronized { get; set; }

        /// <summary>
        /// Nothing of it is reported to Google Play or Game Center.
        /// </summary>
        public bool IsSocialPlatformSynchronized
        {
            get { return true; }
        }

        public void Init(AchievementProfileBase profile)
        {
            // Never called: the controller creates this handler without a profile.
        }

        public void SynchronizeWithSocialPlatform(Action<bool> callback)
        {
            callback.SafeInvoke(false);
        }

        public XmlNode CreateNode(XmlDocument document)
        {
            return null;
        }

        public void ReadNode(XmlNode node)
        {
            // Steam keeps these stats itself; no node is ever saved for this handler.
        }

        public void CheckArrive()
        {
            // Has no rule of its own; PushStats runs the other handlers' checks.
        }

        /// <summary>
        /// The stats are read from Steam asynchronously, so the first push waits for a level start
        /// after they are loaded.
        /// </summary>
        public void OnLevelStarted()
        {
            if (!_isStatsPushed && SteamManager.StatLoaded)
            {
                PushStats();
            }
        }

        public void OnLevelComplete()
        {
            PushStats();
        }

        private void PushStats()
        {
            if (!AppVersionProfile.IsSteam || AchievementController.Instance == null)
            {
                return;
            }

            _isStatsPushed = true;
            AchievementController.Instance.IterateHandlers();
        }

        public void OnCriticalDeath() {}

        public void OnEnemyKilled(Unit killer, Unit victim, Projectile projectile) {}

        public void OnSkillOppened() {}

        public void OnTutorialComplete() {}

        public void OnCharacterMissed() {}

        public void OnCharacterKilled() {}

        public void OnBreakLevelAndRestart() {}

        public void OnBuffStarted(AbstractBuff buff) {}

        public void OnBuffStopped(AbstractBuff buff) {}

        public void OnInstantKill(Unit victim) {}

        public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject) {}

        public void OnItemEffect(AbstractItemBuff itembuff) {}

        public void OnBoosterChanged() {}

        public void OnWeaponUp(Weapon weapon) {}
    }
}
