using System;

namespace UniversalLib
{
    /// <summary>
    /// One row of a leaderboard.
    /// </summary>
    [Serializable]
    public class LeaderboardPlayerData
    {
        public long Position;
        public long Score;
        public string Name;
        public string PictureURL;
    }
}
