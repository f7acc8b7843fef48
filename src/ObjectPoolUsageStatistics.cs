using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// How many instances of each prefab the pools used on average, recorded in the asset
/// "DesignData/ObjectPoolUsageStatistics"; ObjectPool and FxController create that many up front.
/// Without the asset there are no statistics and nothing is created in advance.
/// </summary>
public static class ObjectPoolUsageStatistics
{
    public const string StatisticsPath = "DesignData/ObjectPoolUsageStatistics";

    private static List<UsageStat> _usageStats;

    public enum PoolType
    {
        Object,
        Particle
    }

    [Serializable]
    public class UsageStat
    {
        public PoolType PoolType;
        public GameObject Prefab;
        public float AverageUsages;
    }

    /// <summary>
    /// The asset the statistics are stored in.
    /// </summary>
    public class UsageStatistics : ScriptableObject
    {
        public List<UsageStat> UsageStats = new List<UsageStat>();
    }

    /// <summary>
    /// Reads the statistics from the asset, or clears them when there is none.
    /// </summary>
    public static void TryLoad()
    {
        var statistics = Resources.Load<UsageStatistics>(StatisticsPath);
        _usageStats = statistics == null || statistics.UsageStats == null
            ? new List<UsageStat>()
            : statistics.UsageStats.Where(s => s != null).ToList();
    }

    public static IEnumerable<UsageStat> GetUsageStats()
    {
        return _usageStats ?? Enumerable.Empty<UsageStat>();
    }
}
