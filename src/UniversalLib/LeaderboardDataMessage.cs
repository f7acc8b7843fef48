using System;
using System.Collections.Generic;

namespace UniversalLib
{
    /// <summary>
    /// The server's leaderboard answer: the player's own row on each board and the rows around it.
    /// </summary>
    [Serializable]
    public class LeaderboardDataMessage
    {
        public Dictionary<LeaderboardType, LeaderboardPlayerData> My = new Dictionary<LeaderboardType, LeaderboardPlayerData>();

        public List<KeyValuePair<LeaderboardType, List<LeaderboardPlayerData>>> LeaderbordNearer =
            new List<KeyValuePair<LeaderboardType, List<LeaderboardPlayerData>>>();
    }
}
