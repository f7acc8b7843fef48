using System.Xml;

namespace FatalFight.Achievement
{
    /// <summary>
    /// Persistent count of sub-bosses killed by a projectile; an enemy whose boss fight is disabled
    /// does not count as a sub-boss.
    /// </summary>
    public class SubBossKilledByProjectileAchievementHandler : AchievementHandlerBase<SubBossKilledByProjectileAchievement>
    {
        private int _counter;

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
            get { return "SubBossCount"; }
        }

        public override void CheckArrive()
        {
            IsArrived = _counter >= Profile.SubBossCount;
        }

        public override void OnEnemyKilled(Unit killer, Unit opponent, Projectile projectile)
        {
            base.OnEnemyKilled(killer, opponent, projectile);
            if (projectile == null || opponent == null || !opponent.IsSubboss)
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
