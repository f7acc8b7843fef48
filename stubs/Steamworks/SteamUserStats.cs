// Stand-in for Steamworks.NET's Steamworks.SteamUserStats: user stats kept in memory for this run (a
// stat never set reads 0).
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUserStats
	{
		private static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();

		public static bool RequestCurrentStats()
		{
			return true;
		}

		public static bool GetStat(string pchName, out int pData)
		{
			Stats.TryGetValue(pchName, out pData);
			return true;
		}

		public static bool SetStat(string pchName, int nData)
		{
			Stats[pchName] = nData;
			return true;
		}

		public static bool StoreStats()
		{
			return true;
		}
	}
}
