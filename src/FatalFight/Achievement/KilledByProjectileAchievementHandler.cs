namespace FatalFight.Achievement
{
    /// <summary>
    /// Persistent count of enemies killed by a projectile (a thrown weapon, an arrow or a reflected
    /// missile), merged with the server by taking the larger value.
    /// </summary>
    public class KilledByProjectileAchievementHandler : CountingAchievementHandlerBase<KilledByProjectileAchievement>
    {
        public override string ProgressName
        {
            get { return "KillCount"; }
        }

        public override void CheckArrive()
        {
            IsArrived = Counter >= Profile.KillCount;
        }

        public override void OnEnemyKilled(Unit killer, Unit opponent, Projectile projectile)
        {
            base.OnEnemyKilled(killer, opponent, projectile);
            if (projectile == null)
            {
                return;
            }

            Counter++;
            IsDirty = true;
            CheckArrive();
        }
    }
}
