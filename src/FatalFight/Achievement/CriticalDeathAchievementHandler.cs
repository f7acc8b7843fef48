/*
 * Counts critical deaths across all levels and marks arrival once the count reaches the profile's
 * CriticalDeathsCount. The count is saved as a CriticalDeathsCount attribute next to the base
 * flags, is offered as server progress, and is merged with server data by keeping the larger
 * value. Unlike the character-killed handler, it sets no Steam stat itself, because the controller
 * increments the Crit stat for the same event.
 */
using System.Xml;

namespace FatalFight.Achievement
{
    public class CriticalDeathAchievementHandler : AchievementHandlerBase<CriticalDeathAchievement>
    {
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
            get { return "CriticalDeathsCount"; }
        }

        private int _counter;

        public override void CheckArrive()
        {
            IsArrived = _counter >= Profile.CriticalDeathsCount;
        }

        public override void OnCriticalDeath()
        {
            base.OnCriticalDeath();
            _counter++;
            // Marked dirty because the count changed, so the next save writes it even before
            // arrival.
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

            var loseCount = this.SaveProgressData(this.ProgressName, document);
            loseCount.Value = _counter.ToString();

            result.Attributes.Append(loseCount);
            return result;
        }

        public override void ReadNode(XmlNode node)
        {
            // Reset first so that a node the base method skips leaves the count at zero; the
            // attribute must still exist or LoadProgressData throws.
            _counter = 0;
            base.ReadNode(node);

            string strLoseCount = this.LoadProgressData(this.ProgressName, node);
            int.TryParse(strLoseCount, out _counter);
        }
    }
}
