/*
 * Counts how many times the character has been killed, across all levels, and marks arrival once
 * the count reaches the profile's LoseCount. The count is saved as a LoseCount attribute beside
 * the base flags, is offered as server progress, and is merged with server data by keeping the
 * larger value. Each change also pushes the count to a Steam stat.
 */
using System.Xml;

namespace FatalFight.Achievement
{
    public class CharacterKilledAchievementHandler : AchievementHandlerBase<CharacterKilledAchievement>
    {
        private int _loseCount;
        public override string ProgressName
        {
            get { return "LoseCount"; }
        }
        public CharacterKilledAchievementHandler()
        {
            
        }

        public override void OnCharacterKilled()
        {
            base.OnCharacterKilled();
            _loseCount++;
            // Marked dirty here because the count changed, even before arrival is reached.
            IsDirty = true;
            CheckArrive();
        }

        public override void CheckArrive()
        {
            AchievementController.SetSteamStat(StatType.CharacterKilled, _loseCount);
            // Example: with a LoseCount of 10, the tenth death sets IsArrived, and the setter then
            // marks it unsynchronized.
            IsArrived = _loseCount >= Profile.LoseCount;
        }

        public override void MergeServerProgress(string progress)
        {
            MergeCounter(progress, ref _loseCount);
        }

        public override string ServerProgress
        {
            get { return _loseCount.ToString(); }
        }

        public override bool HasContent
        {
            get { return true; }
        }

        public override XmlNode CreateNode(XmlDocument document)
        {
            var result = base.CreateNode(document);

            var loseCount = this.SaveProgressData(this.ProgressName, document);
            loseCount.Value = _loseCount.ToString();

            result.Attributes.Append(loseCount);
            return result;
        }

        public override void ReadNode(XmlNode node)
        {
            _loseCount = 0;
            base.ReadNode(node);

            string strLoseCount = this.LoadProgressData(this.ProgressName, node);
            // TryParse writes 0 when the text doesn't parse, so a bad value resets the count and
            // does not keep the earlier number.
            int.TryParse(strLoseCount, out _loseCount);
        }
    }
}
