using System.Collections.Generic;
using System.Xml;

namespace FatalFight.Achievement
{
    /// <summary>
    /// Persistent count of enemies killed while a combo's buff runs, merged with the server by
    /// taking the larger value.
    /// </summary>
    public class KilledByComboAchievementHandler : AchievementHandlerBase<KilledByComboAchievement>
    {
        private int _counter;

        private readonly List<AbstractBuff> _comboBuffs = new List<AbstractBuff>();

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

        public override void OnLevelStarted()
        {
            base.OnLevelStarted();
            _comboBuffs.Clear();
        }

        public override void OnBuffStarted(AbstractBuff buff)
        {
            base.OnBuffStarted(buff);
            if (buff.BuffStarter is ComboController && !_comboBuffs.Contains(buff))
            {
                _comboBuffs.Add(buff);
            }
        }

        /// <summary>
        /// A buff may report its stop twice (on Stop and on destroy); the second is ignored.
        /// </summary>
        public override void OnBuffStopped(AbstractBuff buff)
        {
            base.OnBuffStopped(buff);
            _comboBuffs.Remove(buff);
        }

        public override void OnEnemyKilled(Unit killer, Unit opponent, Projectile projectile)
        {
            base.OnEnemyKilled(killer, opponent, projectile);
            if (_comboBuffs.Count == 0)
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
