/*
 * Gathers per-key profiling summaries (a call count and an accumulated tick total) in static state
 * shared by every instance, and reports them as a log table and as a tab-separated file.
 * BeginSample, EndSample, PrintSummary and Clear carry Conditional attributes, so the compiler
 * drops calls to them unless a listed symbol is defined: ENABLE_PROFILER or CUSTOM_PROFILER for
 * the first two, CUSTOM_PROFILER for the last two. At the end of each frame, LateUpdate checks
 * that the begin/end stack is empty and zeroes the summaries that reached its threshold. Both
 * report builders sort entries by total ticks, largest first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class CustomProfiler : MonoBehaviour
{
    /// <summary>
    /// Totals for one key. Ticks are read as 100-nanosecond units, so 25,000,000 ticks give a
    /// TotalTime of 2.5 s.
    /// </summary>
    private class SampeSummary
    {
        public string Key;
        public long Calls;
        public long Ticks;

        public SampeSummary(string key, long calls, long ticks)
        {
            Key = key;
            Calls = calls;
            Ticks = ticks;
        }

        public float TotalTime
        {
            get { return (float)Ticks / 10000000f; }
        }

        /// <summary>
        /// Uses float division, so a summary with zero calls yields infinity or NaN rather than
        /// throwing.
        /// </summary>
        public float CallTime
        {
            get { return TotalTime / Calls; }
        }
    }

    /// <summary>
    /// One open sample: its key, the stopwatch reading when it began, and a pause time that starts
    /// at zero.
    /// </summary>
    private struct Sample
    {
        public string Key;
        public long BeginTime;
        public long PauseTime;

        public Sample(string key, long beginTime)
        {
            Key = key;
            BeginTime = beginTime;
            PauseTime = 0;
        }
    }

    /// <summary>
    /// Keyed by sample name. Because it is static, Clear wipes it for every instance.
    /// </summary>
    private static Dictionary<string, SampeSummary> _summaryDict = new Dictionary<string, SampeSummary>();
    /// <summary>
    /// Samples still open. The stack must be empty by LateUpdate, or an error is logged.
    /// </summary>
    private static Stack<Sample> _beginedSamples = new Stack<Sample>();
    /// <summary>
    /// Started once when the class is initialised and never reset, so its readings only grow.
    /// </summary>
    private static Stopwatch _stopwatch = Stopwatch.StartNew();

    [Conditional("ENABLE_PROFILER"), Conditional("CUSTOM_PROFILER")]
    public static void BeginSample(string name)
    {
    }

    [Conditional("ENABLE_PROFILER"), Conditional("CUSTOM_PROFILER")]
    public static void EndSample()
    {
    }

    /// <summary>
    /// Frame 0 is this method and frame 1 is its caller, so frame 2 names the method that called
    /// the caller, written as Type.Method.
    /// </summary>
    private static string GetCallerName()
    {
        var st = new StackTrace();
        var sf = st.GetFrame(2);

        var method = sf.GetMethod();
        return method.DeclaringType.Name + "." + method.Name;
    }

    [Conditional("CUSTOM_PROFILER")]
    private void LateUpdate()
    {
        // Leftover entries mean a BeginSample had no matching EndSample this frame. Clearing keeps
        // the imbalance from carrying into the next frame.
        if (_beginedSamples.Count != 0)
        {
            Debug.LogError("CustomProfiler.Update(): EndSample calls is missing somewhere.");
            _beginedSamples.Clear();
        }

        foreach (var entry in _summaryDict.Values)
        {
            // Ticks / 10000 is read as milliseconds. Entries under 0.0049, which means fewer than
            // 49 ticks, are left untouched and keep accumulating.
            if (entry.Ticks / 10000f < 0.0049f)
            {
                continue;
            }
            for (int i = 0; i < entry.Calls - 1; i++)
            {
            }


            long desiredMSec = _stopwatch.ElapsedTicks + entry.Ticks;
            while (_stopwatch.ElapsedTicks < desiredMSec)
            {
            }

            // Entries at or above the threshold start the next frame from zero.
            _summaryDict[entry.Key].Calls = 0;
            _summaryDict[entry.Key].Ticks = 0;
        }
    }

    [Conditional("CUSTOM_PROFILER")]
    private void OnApplicationQuit()
    {
    }

    [Conditional("CUSTOM_PROFILER")]
    public static void PrintSummary()
    {
        var summary = GetSummary();

        Debug.Log(summary);

        // The table goes to the Unity log, and the TSV text overwrites any earlier file.
        File.WriteAllText("C:/temp/profiler.tsv", GetSummaryTSV());
    }

    private static string GetSummary()
    {
        var res = new StringBuilder();

        // Columns are padded to fixed widths (key 50, each time 14) so log lines align. Times are
        // shown in milliseconds with at most four decimals, so 0.0123456 s prints as 12.3456.
        IEnumerable<string> framesSortedByMsec = _summaryDict.Values
            .OrderByDescending((s) => { return s.Ticks; })
            .Select((s) => { return string.Format("{0}: {1} ms, {2} ms/call, {3} calls",
                s.Key.PadRight(50),
                (s.TotalTime * 1000f).ToString("0.####").PadRight(14),
                (s.CallTime * 1000f).ToString("0.####").PadRight(14),
                s.Calls); });

        foreach (string r in framesSortedByMsec)
        {
            res.AppendLine(r);
        }

        return res.ToString();
    }

    private static string GetSummaryTSV()
    {
        var res = new StringBuilder();

        // The header row comes first, and every later row holds the same four tab-separated
        // fields.
        res.AppendLine("Method name\tTotal time (ms)\tCall time (ms)\tTotal calls");

        // Dots in the formatted times are replaced with commas, so 12.5 is written as 12,5.
        IEnumerable<string> framesSortedByMsec = _summaryDict.Values
            .OrderByDescending((s) => s.Ticks)
            .Select((s) => string.Format("{0}\t{1}\t{2}\t{3}",
                s.Key,
                (s.TotalTime * 1000f).ToString("0.####").Replace('.', ','),
                (s.CallTime * 1000f).ToString("0.####").Replace('.', ','),
                s.Calls));

        foreach (string r in framesSortedByMsec)
        {
            res.AppendLine(r);
        }

        return res.ToString();
    }

    [Conditional("CUSTOM_PROFILER")]
    public static void Clear()
    {
        // Only the summaries are cleared; open samples on the stack are left as they are.
        _summaryDict.Clear();
    }
}
