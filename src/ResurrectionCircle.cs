/*
 * Counts down a resurrection offer: Init sets the total time and the price label. Each unpaused
 * frame reduces the remaining time, clamps it at zero while setting IsTimeEnded, and updates the
 * seconds label and the circle's fill.
 */
using UnityEngine;

public class ResurrectionCircle:MonoBehaviour
{
    public bool IsPaused { get; set; }

    [SerializeField]
    private UILabel _priceLabel;

    [SerializeField]
    private UILabel _timeLabel;

    [SerializeField]
    private UISprite _timeCircle;

    public bool IsTimeEnded { get; private set; }

    private float _timeRemaining;
    private float _totalTime;

    public void Init(float time, int price)
    {
        _timeRemaining = _totalTime = time;

        _priceLabel.text = price.ToString();
    }
    private void Update()
    {
        if (IsPaused) return;
        _timeRemaining -= Time.deltaTime;
        if (_timeRemaining < 0)
        {
            _timeRemaining = 0;
            IsTimeEnded = true;
        }

        // The "#" format prints nothing for zero, so the label goes blank at the end; 2.6 seconds
        // shows as "3".
        _timeLabel.text = _timeRemaining.ToString("#");
        // Init must run first to set the total; for example, 3 seconds left of 10 gives a fill of
        // 0.3.
        _timeCircle.fillAmount = _timeRemaining / _totalTime;
    }
}
