/*
 * Logs a "Lose dialog" screen view to analytics each time the object is enabled.
 */
using UnityEngine;

public class LoseDialog : MonoBehaviour
{
    private void OnEnable()
    {
        ZentaRia.Utility.Analytics.LogScreen("Lose dialog");
    }
}
