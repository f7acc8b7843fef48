/*
 * Keys the three boards that LeaderboardDataMessage reports rows for.
 */
namespace UniversalLib
{
    public enum LeaderboardType
    {
        AllTime,
        Today,
        AllTimeFriends
    }
}
