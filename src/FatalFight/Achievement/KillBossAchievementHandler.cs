using System.Xml;

namespace FatalFight.Achievement
{
    /// <summary>
    /// Persistent count of beaten bosses, checked after each level won against a boss and merged
    /// with the server by taking the larger value.
    /// </summary>
    public class KillBossAchievementHandler : AchievementHandlerBase<BossKillAchievement>
    {
        private int _counter;

        private bool _isBossKilled;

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
            get { return "KilledBossesCount"; }
        }

        public override void CheckArrive()
        {
            IsArrived = _counter >= Profile.KilledBossesCount;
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
