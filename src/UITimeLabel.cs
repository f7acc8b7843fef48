/*
 * Shows a countdown on a label, refreshed immediately and then once per second, and hides its
 * parent widget while the count is zero. Lives reads LiveController; the other types read the sale
 * seconds from SpecialOfferController for visibility.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class UITimeLabel : MonoBehaviour
{
    public enum TimeType
    {
        Lives,
        StaminaHHMM,
        StaminaHHMMSS
    }

    public UILabel TimeLabel;
    public TimeType Type;
    
    private UIWidget _parentWidget;

    public bool Active
    {
        get
        {
            // Hiding by alpha rather than deactivation keeps this object active, so the update
            // coroutine keeps running.
            return Mathf.Approximately(_parentWidget.alpha, 1f);
        }
        private set
        {
            _parentWidget.alpha = value ? 1 : 0;
        }
    }

    private void Awake()
    {
        // The parent must carry a UIWidget; Active uses it on every update.
        _parentWidget = transform.parent.GetComponent<UIWidget>();
        TimeLabel.text = "00:00";
        StartCoroutine(UpdateCoroutine());
    }

    private IEnumerator UpdateCoroutine()
    {
        UpdateNow();
        // The first update happens at once, the second next frame, then one per second.
        yield return null;
        while (true)
        {
            UpdateNow();
            yield return new WaitForSeconds(1f);
        }
    }

    private void UpdateNow()
    {
        // Until LiveController exists, the label keeps its "00:00" text.
        if (LiveController.Instance == null)
            return;
        int seconds = Type == TimeType.Lives ? (int)LiveController.Instance.TimeToIncreaseLive : SpecialOfferController.Instance.SecondsUntillPreviousSaleExpires;

        if (seconds == 0)
        {
            Active = false;
            return;
        }
        Active = true;

        if (Type != TimeType.StaminaHHMMSS)
        {
            // Minutes are not capped at 59: 125 seconds gives "02:05", 3700 gives "61:40".
            var minutes = seconds / 60;
            var secondsRest = seconds % 60;
            TimeLabel.text = string.Format("{0:00}:{1:00}", minutes, secondsRest);
        }
        else
        {
            // Hours, minutes and seconds come from StaminaController here, while visibility still
            // follows the sale seconds above.
            var hours = StaminaController.TimeToRestoreStamina.Hours;
            var minute = StaminaController.TimeToRestoreStamina.Minutes;
            var second = StaminaController.TimeToRestoreStamina.Seconds;
            TimeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", hours, minute, second);
        }
    }
}
