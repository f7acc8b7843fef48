/*
 * Counts Update calls as a frame score while benchmarking is switched on by a PlayerPrefs key. It
 * shows the count and the frames-per-second on a Text on the same object, and saves both to
 * PlayerPrefs when disabled. Start turns AutoController off, then back on only if the label exists
 * and the key is set. BenchmarkToggle flips that key and reads the saved results.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Benchmark : MonoBehaviour
{
    public const string LastScoreResultKey = "bench_lastScorekey";
    public const string LastSecondsResultKey = "bench_lastFrameskey";
    public const string BenchmarkEnabledKey = "bench_enabled";

    public static Benchmark Instance;

    Text _scoreLabel;
    int scores;
    DateTime _startTime;

    int SecondsElapsed
    {
        get
        {
            // Whole seconds are clamped to at least 1, so the rate divisions never divide by zero
            // during the first second.
            var seconds = (int)(DateTime.Now - _startTime).TotalSeconds;
            if (seconds == 0)
            {
                seconds = 1;
            }
            return seconds;
        }
    }

    void Start ()
    {
        AutoController.IsEnabled = false;

        _scoreLabel = GetComponent<Text>();

        if (_scoreLabel == null)
        {
            enabled = false;
            return;
        }

        if (!PlayerPrefs.HasKey(BenchmarkEnabledKey))
        {
            _scoreLabel.enabled = false;
            enabled = false;
            return;
        }

        Instance = this;
        AutoController.IsEnabled = true;

        ResetStats();
    }

    public void ResetStats()
    {
        _startTime = DateTime.Now;
        scores = 0;
    }

    void Update()
    {
        scores++;

        // The label is refreshed every tenth frame; e.g. 300 frames after 10 seconds shows 300( 30
        // ).
        if (scores % 10 == 0)
        {
            _scoreLabel.text = scores + "( " + (scores / (float)SecondsElapsed) + " )";
        }
    }

    void OnDisable()
    {
        PlayerPrefs.SetInt(LastScoreResultKey, scores);
        PlayerPrefs.SetInt(LastSecondsResultKey, SecondsElapsed);
        PlayerPrefs.Save();
    }
}
