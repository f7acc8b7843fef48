using System.Xml;

namespace FatalFight.Achievement
{
    /// <summary>
    /// Persistent count of enemies the hero struck down with a weapon in hand. Projectile kills and
    /// instant kills by skills do not count.
    /// </summary>
    public class EnemyKilledByWeaponAchievementHandler : AchievementHandlerBase<EnemyKilledByWeaponAchievement>
    {
        private int _counter;

        /// <summary>
        /// An instant kill is announced just before the kill event of the same victim.
        /// </summary>
        private Unit _instantKillVictim;

        public override string ServerProgress
        {
            get { return _counter.ToString(); }
        }

        public override bool HasContent
        {
            get { return true; }
        }

        public override string ProgressName
        {
            get { return "KilledEnemiesCount"; }
        }

        public override void CheckArrive()
        {
            IsArrived = _counter >= Profile.KilledEnemiesCount;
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

            _counter++;
            IsDirty = true;
            CheckArrive();
        }

        public override void MergeServerProgress(string progress)
        {
            MergeCounter(progress, ref _counter);
        }

        public override XmlNode CreateNode(XmlDocument document)
        {
            var result = base.CreateNode(document);

            var counter = this.SaveProgressData(this.ProgressName, document);
            counter.Value = _counter.ToString();

            result.Attributes.Append(counter);
            return result;
        }

        public override void ReadNode(XmlNode node)
        {
            // Reset first; a failed parse leaves 0, and an absent attribute throws inside
            // LoadProgressData.
            _counter = 0;
            base.ReadNode(node);

            string strCounter = this.LoadProgressData(this.ProgressName, node);
            int.TryParse(strCounter, out _counter);
        }
    }
}
