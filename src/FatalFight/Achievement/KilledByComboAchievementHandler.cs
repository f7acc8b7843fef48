using System.Collections.Generic;

namespace FatalFight.Achievement
{
    /// <summary>
    /// Persistent count of enemies killed while a combo's buff runs, merged with the server by
    /// taking the larger value.
    /// </summary>
    public class KilledByComboAchievementHandler : CountingAchievementHandlerBase<KilledByComboAchievement>
    {
        private readonly List<AbstractBuff> _comboBuffs = new List<AbstractBuff>();

        public override string ProgressName
        {
            get { return "KillCount"; }
        }

        public override void CheckArrive()
        {
            IsArrived = Counter >= Profile.KillCount;
        }

        public override void OnLevelStarted()
        {
            base.OnLevelStarted();
            _comboBuffs.Clear();
        }

        public override void OnBuffStarted(AbstractBuff buff)
        {
            base.OnBuffStarted(buff);
            if (buff.BuffStarter is ComboController && !_comboBuffs.Contains(buff))
            {
                _comboBuffs.Add(buff);
            }
        }

        /// <summary>
        /// A buff may report its stop twice (on Stop and on destroy); the second is ignored.
        /// </summary>
        public override void OnBuffStopped(AbstractBuff buff)
        {
            base.OnBuffStopped(buff);
            _comboBuffs.Remove(buff);
        }

        public override void OnEnemyKilled(Unit killer, Unit opponent, Projectile projectile)
        {
            base.OnEnemyKilled(killer, opponent, projectile);
            if (_comboBuffs.Count == 0)
            {
                return;
            }

            Counter++;
            IsDirty = true;
            CheckArrive();
        }
    }
}
