using System.Collections.Generic;
using UnityEngine;

namespace FatalFight.Achievement
{
    /// <summary>
    /// Arrives when the hero kills the profile's KillCount enemies bare-handed within KillDuration
    /// seconds of game time. Projectile kills and instant kills by skills do not count; the kill
    /// times reset each level and are never saved.
    /// </summary>
    public class EnemyKilledWithoutWeaponAchievementHandler : AchievementHandlerBase<EnemyKilledWithoutWeaponAchievement>
    {
        private readonly Queue<float> _killTimes = new Queue<float>();

        /// <summary>
        /// An instant kill is announced just before the kill event of the same victim.
        /// </summary>
        private Unit _instantKillVictim;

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
            _killTimes.Clear();
            _instantKillVictim = null;
        }

        public override void OnInstantKill(Unit victim)
        {
            base.OnInstantKill(victim);
            _instantKillVictim = victim;
        }

        public override void OnEnemyKilled(Unit killer, Unit opponent, Projectile projectile)
        {
            base.OnEnemyKilled(killer, opponent, projectile);
            bool isInstantKill = opponent != null && opponent == _instantKillVictim;
            _instantKillVictim = null;

            if (isInstantKill || projectile != null || !(killer is MainCharacter) || killer.CurrentWeapon != null)
            {
                return;
            }

            float now = Time.time;
            _killTimes.Enqueue(now);
            // Kills older than the window no longer count.
            while (_killTimes.Count > 0 && now - _killTimes.Peek() > Profile.KillDuration)
            {
                _killTimes.Dequeue();
            }

            CheckArrive();
        }

        public override void CheckArrive()
        {
            if (_killTimes.Count >= Profile.KillCount)
            {
                IsArrived = true;
            }
        }

        public override void MergeServerProgress(string progress) {}
    }
}
