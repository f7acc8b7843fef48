using System;
using ZentaRia.Utility;
using UnityEngine;



namespace QuestAndEvents
{
    /// <summary>
    /// Weekly login rewards: a week starts at the first login after the last one ended and offers
    /// one reward for each of its seven days. A day's reward can be taken on that day only.
    /// </summary>
    public class WeeklyRewardSystem : MonoBehaviour
    {
        private const string StartWeekTimeKey = "startWeekTime";

        /// <summary>
        /// Day of the week whose reward was taken last; -1 when none was taken this week.
        /// </summary>
        private const string RewardDayKey = "weeklyRewardDay";

        private const int WeekLength = 7;

        /// <summary>
        /// The reward of each day of the week, from its first day.
        /// </summary>
        public QuestReward[] Rewards;

        private int _currentDay;



        public static WeeklyRewardSystem Instance { get; private set; }

        /// <summary>
        /// True while today's reward has not been taken; set by Start.
        /// </summary>
        public static bool RewardAvailable { get; private set; }



        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Public so that the week can be read again after its stored start was moved.
        /// </summary>
        public void Start()
        {
            DateTime now = TimeUtility.UtcNow;
            DateTime weekStart = EncryptedPlayerPrefs.GetObject<DateTime>(StartWeekTimeKey);

            // No week yet, a week over, or a start in the future (clock moved back) begins a new
            // week today.
            if (!EncryptedPlayerPrefs.HasKey(StartWeekTimeKey)
                || weekStart > now
                || (now - weekStart).TotalDays >= WeekLength)
            {
                weekStart = now;
                EncryptedPlayerPrefs.SetObject(StartWeekTimeKey, weekStart);
                EncryptedPlayerPrefs.SetObject(RewardDayKey, -1);
            }

            // Day of the week, from 0 to 6.
            _currentDay = (int)(now - weekStart).TotalDays;
            RewardAvailable = _currentDay > EncryptedPlayerPrefs.GetObject(RewardDayKey, -1);
        }

        /// <summary>
        /// Gives one of today's reward's consumable and stores the day, so it is given once a day.
        /// Null when today's reward was taken already.
        /// </summary>
        public QuestReward TakeReward()
        {
            if (!RewardAvailable)
            {
                return null;
            }

            RewardAvailable = false;
            EncryptedPlayerPrefs.SetObject(RewardDayKey, _currentDay);
            QuestReward reward = Rewards[_currentDay];
            reward.Give();
            return reward;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
