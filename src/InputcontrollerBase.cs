/*
 * Base class for input sources that turns taps into side events for registered listeners.
 * Subclasses detect taps in OnUpdate, which runs only while IsActive, and call OnLeftTouch or
 * OnRightTouch. OnTouch forwards the side to each listener, again only while IsActive. Update
 * keeps _lastWarmingTime current while the level is complete, the game is over or warming plays,
 * so input stays off until 0.9 s after those end and after the level starts.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public abstract class InputcontrollerBase : MonoBehaviour, IInputController
{
    private const float _postWarmingDelay = 0.9f;
    private float _lastWarmingTime;
    protected List<IInputListener> InputListenersList = new List<IInputListener>();

    public int ListenersCount
    {
        get { return InputListenersList.Count; }
    }

    [NotNull]
    public IEnumerable<IInputListener> InputListeners
    {
        get { return InputListenersList; }
    }

    private bool IsActive
    {
        get
        {
            Global global = Global.Instance;
            // Example: if warming stops at time 10, input stays off until Time.time exceeds 10.9.
            return !global.GamePause && !global.IsLevelComplete && !global.IsGameOver &&
                   (WarmingController.Instance == null || !WarmingController.Instance.IsWarmingPlaying) &&
                   Time.time - _lastWarmingTime > _postWarmingDelay &&
                   Time.time - global.LevelStartTime > _postWarmingDelay;
        }
    }

    public void AddInputListener([NotNull] IInputListener inputListener)
    {
        Utils.AddUnique(InputListenersList, inputListener);
    }

    public void RemoveInputListener(IInputListener inputListener)
    {
        // Removes the first match, and a listener that is absent is ignored.
        InputListenersList.Remove(inputListener);
    }

    protected void OnLeftTouch()
    {
        OnTouch(UnitBase.Side.Left);
    }

    protected void OnRightTouch()
    {
        OnTouch(UnitBase.Side.Right);
    }

    protected void OnTouch(UnitBase.Side side)
    {
        if (!IsActive)
        {
            return;
        }

        // Listeners must not add or remove listeners inside OnTouch, because a List changed during
        // foreach throws.
        foreach (var listener in InputListenersList)
        {
            listener.OnTouch(side);
        }
    }

    protected virtual void Start()
    {
    }

    private void Update()
    {
        if (Global.Instance.IsLevelComplete || Global.Instance.IsGameOver ||
            (WarmingController.Instance != null && WarmingController.Instance.IsWarmingPlaying))
        {
            _lastWarmingTime = Time.time;
        }

        if (IsActive)
        {
            OnUpdate();
        }
    }

    protected abstract void OnUpdate();
}
