using System;
using UniversalLib;
using UnityEngine;

namespace QuestAndEvents
{
    /// <summary>
    /// What a quest reward gives: a consumable, or Boosters for a booster picked at random. It
    /// holds ConsumableType's values, so a consumable converts to it and back; Boosters is a value
    /// no consumable has.
    /// </summary>
    [Serializable]
    public struct RewardsType : IEquatable<RewardsType>
    {
        private const int BoostersValue = -1;

        public static readonly RewardsType Boosters = new RewardsType(BoostersValue);

        [SerializeField]
        private int value;



        private RewardsType(int value)
        {
            this.value = value;
        }



        public static implicit operator RewardsType(ConsumableType type)
        {
            return new RewardsType((int)type);
        }

        public static implicit operator ConsumableType(RewardsType type)
        {
            return (ConsumableType)type.value;
        }

        public static bool operator ==(RewardsType t1, RewardsType t2)
        {
            return t1.value == t2.value;
        }

        public static bool operator !=(RewardsType t1, RewardsType t2)
        {
            return !(t1 == t2);
        }

        public bool Equals(RewardsType other)
        {
            return value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is RewardsType && Equals((RewardsType)obj);
        }

        public override int GetHashCode()
        {
            return value;
        }

        public override string ToString()
        {
            return value == BoostersValue ? "Boosters" : ((ConsumableType)value).ToString();
        }
    }
}
