namespace FatalFight.Achievement
{
    /// <summary>
    /// Persistent count of beaten bosses, checked after each level won against a boss and merged
    /// with the server by taking the larger value.
    /// </summary>
    public class KillBossAchievementHandler : CountingAchievementHandlerBase<BossKillAchievement>
    {
        private bool _isBossKilled;

        public override string ProgressName
        {
            get { return "KilledBossesCount"; }
        }

        public override void CheckArrive()
        {
            IsArrived = Counter >= Profile.KilledBossesCount;
        }

        public override void OnLevelStarted()
        {
            base.OnLevelStarted();
            _isBossKilled = false;
        }

        public override void OnEnemyKilled(Unit killer, Unit opponent, Projectile projectile)
        {
            base.OnEnemyKilled(killer, opponent, projectile);
            if (opponent != null && opponent.Type == Unit.UnitType.Boss)
            {
                _isBossKilled = true;
            }
        }

        /// <summary>
        /// A boss comes back in several forms, each a Boss unit, so a boss counts once, when the
        /// level in which it fell is completed.
        /// </summary>
        public override void OnLevelComplete()
        {
            base.OnLevelComplete();
            if (!_isBossKilled)
            {
                return;
            }

            _isBossKilled = false;
            Counter++;
            IsDirty = true;
            CheckArrive();
        }
    }
}
