using System;
using System.Collections.Generic;
using UniversalLib.Messages;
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

        /// <summary>
        /// Gives one of TypeConsumable and saves the progress.
        /// </summary>
        public void Give()
        {
            DropController.AddConsumables(new List<ProgressMessage.ConsumableData>
            {
                new ProgressMessage.ConsumableData { Type = TypeConsumable, AddedAmount = 1 }
            });
            InGameData.Instance.SaveProgress();
        }
    }
}
