/*
 * Text button that switches the benchmark on or off by adding or removing Benchmark's enabled key
 * in PlayerPrefs. It then shows either the last saved frame count and rate in green, or Disabled
 * in red.
 */
using UnityEngine;
using UnityEngine.UI;

public class BenchmarkToggle : MonoBehaviour
{
    Text _label;

    void Start ()
    {
        _label = GetComponent<Text>();

        if (_label == null)
        {
            enabled = false;
            return;
        }

        updateUI();
    }

    public void OnClick()
    {
        // Benchmark checks only that the key exists, so its value is irrelevant.
        if (PlayerPrefs.HasKey(Benchmark.BenchmarkEnabledKey))
        {
            PlayerPrefs.DeleteKey(Benchmark.BenchmarkEnabledKey);
        }
        else
        {
            PlayerPrefs.SetString(Benchmark.BenchmarkEnabledKey, "1");
        }

        PlayerPrefs.Save();
        updateUI();
    }

    void updateUI()
    {
        // A default of -1 means no run was saved; with both values missing the rate reads -1 / -1
        // = 1.
        var lastScore = PlayerPrefs.GetInt(Benchmark.LastScoreResultKey, -1);
        var seconds = PlayerPrefs.GetInt(Benchmark.LastSecondsResultKey, -1);

        if (PlayerPrefs.HasKey(Benchmark.BenchmarkEnabledKey))
        {
            _label.text = "R: " + lastScore + "(" + lastScore / (float)seconds + ")";
            _label.color = Color.green;
        }
        else
        {
            _label.text = "Disabled";
            _label.color = Color.red;
        }
    }
}
