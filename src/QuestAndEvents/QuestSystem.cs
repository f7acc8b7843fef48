/*
 * Defines a quest asset: a difficulty, a progress counter read as capped at its target, and a
 * condition rebuilt from a serialized type and name. It also defines the condition value type,
 * which compares equal only when both its type and its name match.
 */
using SimpleJSON;

using System;



using System.Linq;

using ZentaRia.Utility;

using UniversalLib;

using UnityEngine;

using System.Xml.XPath;
using FatalFight.GUI;



namespace QuestAndEvents
{
    [Serializable]
    public class Quest : ScriptableObject
    {
        public QuestDifficulty Difficulty;

        public QuestCondition Condition;

        public int MaxProgress;

        [HideInInspector]
        public QuestReward Reward;

        [SerializeField]
        private QuestType type;

        [SerializeField]
        private string typeName;

        [SerializeField]
        private int countProgress;



        public int CountProgress
        {
            // Reads are capped but the stored value is not. With MaxProgress 5 and 7 stored,
            // CountProgress reads 5 and CanBeCompleted is true.
            get { return Math.Min(MaxProgress, countProgress); }
            set { countProgress = value; }
        }

        public bool CanBeCompleted => CountProgress >= MaxProgress;



        private void OnEnable()
        {
            // Rebuilt from the private serialized fields each time the asset is enabled, replacing
            // whatever Condition held before.
            Condition = new QuestCondition(type, typeName);
        }
    }

    [Serializable]
    public struct QuestCondition
    {
        public QuestType Type;

        public string ConditionalName;



        public QuestCondition(QuestType type, string conditionalName)
        {
            Type = type;
            ConditionalName = conditionalName;
        }



        public static bool operator ==(QuestCondition c1, QuestCondition c2)
        {
            // Names compare by string value, so two null names count as equal.
            if(c1.Type == c2.Type && c1.ConditionalName == c2.ConditionalName)
            {
                return true;
            }

            return false;
        }

        public static bool operator !=(QuestCondition c1, QuestCondition c2)
        {
            return !(c1 == c2);
        }
    }
}
