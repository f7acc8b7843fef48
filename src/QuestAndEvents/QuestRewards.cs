/*
 * Wraps one serialized quest reward in an asset and fills in its consumable type and icon the
 * first time the reward is read during play. Difficulty, Type and Enabled all read through Reward,
 * so reading any of them triggers that setup. Assigning a new reward clears the flag, so the next
 * read sets it up again. Outside play mode the reward is returned untouched.
 */
using System.Collections;


using JetBrains.Annotations;

using ZentaRia.Utility;

using UniversalLib;

using UnityEngine;

using UnityEngine.Serialization;


namespace QuestAndEvents
{
    public class QuestRewards : ScriptableObject
    {
        /// <summary>
        /// Holds every Boosters value in declaration order, built once and shared by all instances.
        /// </summary>
        static readonly ArrayList listBoosters = new ArrayList(System.Enum.GetValues(typeof(Boosters)));



        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign), FormerlySerializedAs("Reward"), PlatformSpecific]
        private QuestReward _reward;



        /// <summary>
        /// True once InitReward has run for the current _reward.
        /// </summary>
        private bool _initialized;



        public QuestDifficulty Difficulty => Reward.Difficulty;

        public RewardsType Type => Reward.Type;

        public bool Enabled => Reward.Enabled;

        public QuestReward Reward
        {
            get
            {
                InitReward();
                return _reward;
            }

            set
            {
                _reward = value;
                _initialized = false;
            }
        }


        private void InitReward()
        {
            // Returning early in edit mode keeps the editor from filling a random booster into the
            // asset.
            if(_initialized || !Application.isPlaying)
            {
                return;
            }

            // The flag is set before Type is read. Type reads Reward, which calls this method
            // again, and the flag makes that inner call return at once instead of recursing.
            _initialized = true;
            if(Type == RewardsType.Boosters)
            {
                _reward.TypeConsumable = (ConsumableType)listBoosters[Random.Range(0, listBoosters.Count - 1)];


                // A consumable type not listed here keeps whatever SpriteName the reward already
                // had.
                switch(_reward.TypeConsumable)
                {
                    case ConsumableType.SlowTime:
                        _reward.SpriteName = "Adrenaline";
                        break;
                    case ConsumableType.CriticalShots:
                        _reward.SpriteName = "Death Strike";
                        break;
                    case ConsumableType.GoldMultiplier:
                        _reward.SpriteName = "Get Rich";
                        break;
                    case ConsumableType.StartUpHealth:
                        _reward.SpriteName = "Health Boost";
                        break;
                    case ConsumableType.DamageBlock:
                        _reward.SpriteName = "Painkillers";
                        break;
                    case ConsumableType.Resurrection:
                        _reward.SpriteName = "Resurrection";
                        break;
                    case ConsumableType.ScoreMultiplier:
                        _reward.SpriteName = "Score Boost";
                        break;
                }
            }
            else
            {
                // A reward that is not a booster takes its consumable type straight from its
                // reward type.
                _reward.TypeConsumable = Type;
            }
        }
    }
}
