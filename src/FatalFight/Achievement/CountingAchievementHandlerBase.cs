using System.Xml;

namespace FatalFight.Achievement
{
    /// <summary>
    /// A handler whose progress is one persistent count: saved in its node under ProgressName and
    /// merged with the server by taking the larger value.
    /// </summary>
    public abstract class CountingAchievementHandlerBase<T> : AchievementHandlerBase<T> where T : AchievementProfileBase
    {
        protected int Counter;

        public override string ServerProgress
        {
            get { return Counter.ToString(); }
        }

        public override bool HasContent
        {
            get { return true; }
        }

        public override void MergeServerProgress(string progress)
        {
            MergeCounter(progress, ref Counter);
        }

        public override XmlNode CreateNode(XmlDocument document)
        {
            var result = base.CreateNode(document);

            var counter = this.SaveProgressData(this.ProgressName, document);
            counter.Value = Counter.ToString();

            result.Attributes.Append(counter);
            return result;
        }

        public override void ReadNode(XmlNode node)
        {
            // Reset first; a failed parse leaves 0, and an absent attribute throws inside
            // LoadProgressData.
            Counter = 0;
            base.ReadNode(node);

            string strCounter = this.LoadProgressData(this.ProgressName, node);
            int.TryParse(strCounter, out Counter);
        }
    }
}
