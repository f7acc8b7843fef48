using System;
using System.Collections.Generic;
using System.Linq;
using ZentaRia.Utility;
using UnityEngine;



namespace QuestAndEvents
{
    /// <summary>
    /// Daily quests: one quest of each difficulty is handed out from the Quest assets for a day,
    /// and the progress its callers report is added to the quests whose condition matches. The
    /// quests and their progress live in statics, so counting goes on while no instance exists;
    /// progress is stored with SaveProgress or an increment asked to save.
    /// (QuestAndEvents/QuestSystem.cs holds Quest and QuestCondition.)
    /// </summary>
    public class QuestSystem : MonoBehaviour
    {
        private const string QuestsPath = "DesignData/Quests";

        private const string QuestTimeKey = "getQuestTime";

        private const string QuestProgressKey = "QuestProgress";

        private const string FirstLoginKey = "QuestFirstLogin";

        private static readonly TimeSpan QuestDuration = TimeSpan.FromDays(1);

        private static readonly Dictionary<QuestDifficulty, Quest> _availableQuests = new Dictionary<QuestDifficulty, Quest>();

        private static bool _isLoaded;



        public static QuestSystem Instance { get; private set; }

        /// <summary>
        /// The day's quests by difficulty; a difficulty with no Quest asset has no entry.
        /// </summary>
        public static Dictionary<QuestDifficulty, Quest> AvailableQuests
        {
            get { return _availableQuests; }
        }

        /// <summary>
        /// True while a quest is done and its reward is enabled.
        /// </summary>
        public static bool RewardAvailable
        {
            get { return _availableQuests.Values.Any(IsRewardAvailable); }
        }

        /// <summary>
        /// True when the quest is done and its reward is enabled.
        /// </summary>
        public static bool IsRewardAvailable(Quest quest)
        {
            return quest.CanBeCompleted && quest.Reward != null && quest.Reward.Enabled;
        }

        /// <summary>
        /// Set when a day's quests are handed out and cleared when the quests screen opens, so the
        /// first login of a day shows the quests. True before any quests were handed out.
        /// </summary>
        public static bool FirstLogin
        {
            get { return EncryptedPlayerPrefs.GetObject(FirstLoginKey, true); }
            set { EncryptedPlayerPrefs.SetObject(FirstLoginKey, value); }
        }



        private void Awake()
        {
            Instance = this;
            TryLoadQuest();
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void TryLoadQuest()
        {
            LoadQuests();
        }

        /// <summary>
        /// Adds amount to every current quest of this type whose name matches; an empty name
        /// matches the quests that name nothing.
        /// </summary>
        public static void IncProgress(QuestType type, string name = "", int amount = 1, bool save = false)
        {
            IncProgress(new QuestCondition(type, name), amount, save);
        }

        public static void IncProgress(QuestCondition condition, int amount, bool save)
        {
            if (!_isLoaded)
            {
                LoadQuests();
            }

            QuestCondition reported = Normalized(condition);
            foreach (Quest quest in _availableQuests.Values)
            {
                if (Normalized(quest.Condition) == reported)
                {
                    quest.CountProgress += amount;
                }
            }

            if (save)
            {
                SaveProgress();
            }
        }

        /// <summary>
        /// Gives one of the reward's consumable for the day's done quest of this difficulty; the
        /// quest then leaves the day's quests, so its reward is given once. False when nothing is
        /// given.
        /// </summary>
        public static bool TakeReward(QuestDifficulty difficulty)
        {
            Quest quest;
            if (!_availableQuests.TryGetValue(difficulty, out quest) || !IsRewardAvailable(quest))
            {
                return false;
            }

            _availableQuests.Remove(difficulty);
            SaveProgress();
            quest.Reward.Give();
            return true;
        }

        /// <summary>
        /// Stores the progress of the current quests by quest name.
        /// </summary>
        public static void SaveProgress()
        {
            Dictionary<string, int> progress = _availableQuests.Values.ToDictionary(q => q.name, q => q.CountProgress);
            EncryptedPlayerPrefs.SetObject(QuestProgressKey, progress);
        }

        /// <summary>
        /// Once a day has passed since the quests were handed out (or none ever were), new ones are
        /// handed out; otherwise the saved quests are loaded the first time only, so progress
        /// counted since is kept.
        /// </summary>
        private static void LoadQuests()
        {
            DateTime now = TimeUtility.UtcNow;
            bool isExpired = !EncryptedPlayerPrefs.HasKey(QuestTimeKey)
                             || now - EncryptedPlayerPrefs.GetObject<DateTime>(QuestTimeKey) >= QuestDuration;

            if (isExpired)
            {
                HandOutQuests(now);
            }
            else if (!_isLoaded)
            {
                LoadSavedQuests();
            }
        }

        private static void HandOutQuests(DateTime now)
        {
            _availableQuests.Clear();
            Quest[] quests = Resources.LoadAll<Quest>(QuestsPath);
            foreach (QuestDifficulty difficulty in Enum.GetValues(typeof(QuestDifficulty)))
            {
                Quest[] candidates = quests.Where(q => q.Difficulty == difficulty).ToArray();
                if (candidates.Length == 0)
                {
                    continue;
                }

                Quest quest = candidates[UnityEngine.Random.Range(0, candidates.Length)];
                quest.CountProgress = 0;
                _availableQuests[difficulty] = quest;
            }

            AssignRewards();
            _isLoaded = true;

            EncryptedPlayerPrefs.SetObject(QuestTimeKey, now);
            if (_availableQuests.Count > 0)
            {
                FirstLogin = true;
            }

            SaveProgress();
        }

        private static void LoadSavedQuests()
        {
            _availableQuests.Clear();
            Dictionary<string, int> progress = EncryptedPlayerPrefs.GetObject<Dictionary<string, int>>(QuestProgressKey)
                                               ?? new Dictionary<string, int>();

            foreach (Quest quest in Resources.LoadAll<Quest>(QuestsPath))
            {
                int count;
                if (!progress.TryGetValue(quest.name, out count))
                {
                    continue;
                }

                quest.CountProgress = count;
                _availableQuests[quest.Difficulty] = quest;
            }

            AssignRewards();
            _isLoaded = true;
        }

        /// <summary>
        /// Each quest gets the reward of its difficulty, or none when no QuestRewards asset has it.
        /// </summary>
        private static void AssignRewards()
        {
            QuestRewards[] rewards = Resources.LoadAll<QuestRewards>(QuestsPath);
            foreach (Quest quest in _availableQuests.Values)
            {
                QuestRewards reward = rewards.FirstOrDefault(r => r.Difficulty == quest.Difficulty);
                quest.Reward = reward != null ? reward.Reward : null;
            }
        }

        /// <summary>
        /// An asset's unset name reads as null; it means the same as an empty one.
        /// </summary>
        private static QuestCondition Normalized(QuestCondition condition)
        {
            return new QuestCondition(condition.Type, condition.ConditionalName ?? string.Empty);
        }
    }
}
