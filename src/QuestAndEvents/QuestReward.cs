using System;
using UniversalLib;

namespace QuestAndEvents
{
    /// <summary>
    /// The reward of the quests of one difficulty. TypeConsumable is the consumable given; for a
    /// Boosters reward QuestRewards picks it at random.
    /// </summary>
    [Serializable]
    public class QuestReward
    {
        public QuestDifficulty Difficulty;

        public RewardsType Type;

        public bool Enabled;

        public string SpriteName;

        public ConsumableType TypeConsumable;
    }
}
