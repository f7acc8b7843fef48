/*
 * Holds one level's result and works out from the level name alone whether it is a campaign level
 * and whether it is a boss. Both properties run the same parser on every read, so nothing is
 * cached and changing LevelName changes both answers at once.
 */
using System;

namespace UniversalLib
{
    /// <summary>
    /// Result of one level. Campaign levels are named "ep{episode}_level_{level}", ten levels an
    /// episode, the tenth being the boss.
    /// </summary>
    [Serializable]
    public class LevelProgressData
    {
        private const int LevelsPerEpisode = 10;

        public string LevelName;
        public int Score;
        public bool FirstTimeRewardGiven;
        public bool MasteryRewardGiven;

        public LevelProgressData()
        {
        }

        public LevelProgressData(string levelName, int score, bool firstTimeRewardGiven, bool masteryRewardGiven)
        {
            LevelName = levelName;
            Score = score;
            FirstTimeRewardGiven = firstTimeRewardGiven;
            MasteryRewardGiven = masteryRewardGiven;
        }

        public bool IsPlayableCampaignLevel
        {
            get
            {
                int episode;
                int level;
                return TryParseLevelName(out episode, out level);
            }
        }

        public bool IsBossLevel
        {
            get
            {
                int episode;
                int level;
                // ep1_level_10 parses to level 10, and 10 % 10 is 0, so it is a boss; ep1_level_7
                // gives 7 and is not. Level 20 would also count as a boss.
                return TryParseLevelName(out episode, out level) && level % LevelsPerEpisode == 0;
            }
        }

        private bool TryParseLevelName(out int episode, out int level)
        {
            episode = 0;
            level = 0;
            if (string.IsNullOrEmpty(LevelName))
            {
                return false;
            }

            // A "(Clone)" suffix and surrounding spaces are dropped first, so "ep1_level_3(Clone)"
            // parses like "ep1_level_3".
            string name = LevelName.Replace("(Clone)", string.Empty).Trim();
            const string episodePrefix = "ep";
            const string levelSeparator = "_level_";
            int separator = name.IndexOf(levelSeparator, StringComparison.Ordinal);
            if (!name.StartsWith(episodePrefix, StringComparison.Ordinal) || separator < 0)
            {
                return false;
            }

            // The episode is the text between "ep" and "_level_": "ep12_level_4" gives episode 12
            // and level 4. A zero, negative or non-numeric part, as in "ep0_level_3" or
            // "epX_level_3", makes the name no campaign level.
            return int.TryParse(name.Substring(episodePrefix.Length, separator - episodePrefix.Length), out episode)
                   && int.TryParse(name.Substring(separator + levelSeparator.Length), out level)
                   && episode > 0 && level > 0;
        }
    }
}
