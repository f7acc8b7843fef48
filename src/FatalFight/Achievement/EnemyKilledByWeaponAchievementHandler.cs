namespace FatalFight.Achievement
{
    /// <summary>
    /// Persistent count of enemies the hero struck down with a weapon in hand. Projectile kills and
    /// instant kills by skills do not count.
    /// </summary>
    public class EnemyKilledByWeaponAchievementHandler : CountingAchievementHandlerBase<EnemyKilledByWeaponAchievement>
    {
        /// <summary>
        /// An instant kill is announced just before the kill event of the same victim.
        /// </summary>
        private Unit _instantKillVictim;

        public override string ProgressName
        {
            get { return "KilledEnemiesCount"; }
        }

        public override void CheckArrive()
        {
            IsArrived = Counter >= Profile.KilledEnemiesCount;
        }

        public override void OnLevelStarted()
        {
            base.OnLevelStarted();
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

            if (isInstantKill || projectile != null || !(killer is MainCharacter) || killer.CurrentWeapon == null)
            {
                return;
            }

            Counter++;
            IsDirty = true;
            CheckArrive();
        }
    }
}
