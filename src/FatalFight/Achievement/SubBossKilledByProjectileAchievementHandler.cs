namespace FatalFight.Achievement
{
    /// <summary>
    /// Persistent count of sub-bosses killed by a projectile; an enemy whose boss fight is disabled
    /// does not count as a sub-boss.
    /// </summary>
    public class SubBossKilledByProjectileAchievementHandler : CountingAchievementHandlerBase<SubBossKilledByProjectileAchievement>
    {
        public override string ProgressName
        {
            get { return "SubBossCount"; }
        }

        public override void CheckArrive()
        {
            IsArrived = Counter >= Profile.SubBossCount;
        }

        public override void OnEnemyKilled(Unit killer, Unit opponent, Projectile projectile)
        {
            base.OnEnemyKilled(killer, opponent, projectile);
            if (projectile == null || opponent == null || !opponent.IsSubboss)
            {
                return;
            }

            Counter++;
            IsDirty = true;
            CheckArrive();
        }
    }
}
