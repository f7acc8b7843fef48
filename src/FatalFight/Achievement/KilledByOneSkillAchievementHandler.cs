using System.Collections.Generic;
using System.Linq;

namespace FatalFight.Achievement
{
    /// <summary>
    /// Arrives when one activation of a skill kills the profile's KillCount enemies. Kills are
    /// counted per running skill buff, from its start to its stop, and never saved.
    /// </summary>
    public class KilledByOneSkillAchievementHandler : AchievementHandlerBase<KilledByOneSkillAchievement>
    {
        private readonly Dictionary<AbstractBuff, int> _skillKills = new Dictionary<AbstractBuff, int>();

        public override string ServerProgress
        {
            get { return string.Empty; }
        }

        public override bool HasContent
        {
            get { return false; }
        }

        public override void OnLevelStarted()
        {
            base.OnLevelStarted();
            _skillKills.Clear();
        }

        public override void OnBuffStarted(AbstractBuff buff)
        {
            base.OnBuffStarted(buff);
            if (buff.BuffStarter is Skill && !_skillKills.ContainsKey(buff))
            {
                _skillKills.Add(buff, 0);
            }
        }

        /// <summary>
        /// A buff may report its stop twice (on Stop and on destroy); the second is ignored.
        /// </summary>
        public override void OnBuffStopped(AbstractBuff buff)
        {
            base.OnBuffStopped(buff);
            _skillKills.Remove(buff);
        }

        public override void OnEnemyKilled(Unit killer, Unit opponent, Projectile projectile)
        {
            base.OnEnemyKilled(killer, opponent, projectile);
            foreach (AbstractBuff buff in _skillKills.Keys.ToList())
            {
                _skillKills[buff]++;
            }

            CheckArrive();
        }

        public override void CheckArrive()
        {
            if (_skillKills.Values.Any(kills => kills >= Profile.KillCount))
            {
                IsArrived = true;
            }
        }

        public override void MergeServerProgress(string progress) {}
    }
}
