using System;

namespace UniversalLib
{
    /// <summary>
    /// Chances (0..1, rolled on every hit) and caps of what a fight drops.
    /// </summary>
    [Serializable]
    public class DropSettings
    {
        public float SingleSilverChance;
        public float DoubleSilverChance;
        public float SingleGoldChance;
        public float DoubleGoldChance;
        public float BoosterChance;
        public float StaminaChance;
        public int MaxBoosterDropCount;
        public int MaxStaminaDropCount;
    }
}
