using System.Xml;

namespace FatalFight.Achievement
{
    /// <summary>
    /// Persistent count of enemies killed by a projectile (a thrown weapon, an arrow or a reflected
    /// missile), merged with the server by taking the larger value.
    /// </summary>
    public class KilledByProjectileAchievementHandler : AchievementHandlerBase<KilledByProjectileAchievement>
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
            get { return "KillCount"; }
        }

        public override void CheckArrive()
        {
            IsArrived = _counter >= Profile.KillCount;
        }

        public override void OnEnemyKilled(Unit killer, Unit opponent, Projectile projectile)
        {
            base.OnEnemyKilled(killer, opponent, projectile);
            if (projectile == null)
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
