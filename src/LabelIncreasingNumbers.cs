/*
 * Counts a UILabel up from zero to TargetNumber linearly over IncreaseTime seconds. It then shows
 * the exact target, disables itself and activates EnabledOnFinish.
 */
using UnityEngine;

public class LabelIncreasingNumbers : MonoBehaviour
{
    [HideInInspector]
    public int TargetNumber;
    public float IncreaseTime = 1;
    public bool IsTime;
    public GameObject EnabledOnFinish;

    private float _startTime;
    private UILabel _label;

    private void Start()
    {
        _label = GetComponent<UILabel>();
        _label.text = IsTime ? "00:00" : "0";
        _startTime = Time.time;
        if (EnabledOnFinish != null)
            NGUITools.SetActive(EnabledOnFinish, false);
    }

    private void Update()
    {
        if (Time.time > _startTime + IncreaseTime)
        {
            Set(TargetNumber);
            enabled = false;
            if (EnabledOnFinish != null)
                NGUITools.SetActive(EnabledOnFinish, true);
        }
        else
        {
            var progress = (Time.time - _startTime) / (IncreaseTime);
            Set(Mathf.RoundToInt(TargetNumber*progress));
        }
    }

    private void Set(int number)
    {
        // Time format is minutes:seconds, so 125 shows as 2:05; otherwise N0 groups thousands.
        _label.text = IsTime ?  (number/60).ToString("0") + ":" + (number%60).ToString("00") : number.ToString("N0");
    }

    public void SetInstant(int target)
    {
        TargetNumber = target;
        // Backdating the start past the duration makes the immediate Update take the finish
        // branch.
        _startTime = Time.time - (IncreaseTime + 1);
        Update();
    }
}
