/*
 * Static registry that broadcasts kill, destroy, hurt and start events for interactive objects to
 * every registered listener. Adds and removes requested during any broadcast go into pending sets,
 * so the live set is never changed while it is enumerated. When the outermost broadcast ends,
 * pending removals are applied first and pending additions second. Kill and destroy broadcasts are
 * skipped while Global.Instance or CombatCamera.Instance is null, but hurt and start broadcasts
 * have no such check.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

public static class InteractiveObjectListener {
    private static readonly HashSet<IInteractiveObjectListener> InteractiveObjectListeners = new HashSet<IInteractiveObjectListener> ();
    private static readonly HashSet<IInteractiveObjectListener> ListenersToAdd = new HashSet<IInteractiveObjectListener> ();
    private static readonly HashSet<IInteractiveObjectListener> ListenersToRemove = new HashSet<IInteractiveObjectListener> ();
    /// <summary>
    /// True while any broadcast is enumerating the live set. Nested broadcasts save it and leave it
    /// to the outermost one.
    /// </summary>
    private static          bool                                _isIterating;

    public static void AddInteractiveObjectListener ([NotNull] IInteractiveObjectListener listener) {
        // Adding twice has no effect, because the sets ignore duplicates.
        if (_isIterating) {
            ListenersToAdd.Add (listener);
        } else {
            InteractiveObjectListeners.Add (listener);
        }
    }

    public static void RemoveInteractiveObjectListener ([NotNull] IInteractiveObjectListener listener) {
        if (_isIterating) {
            // A listener removed during a broadcast stays in the live set until the outermost
            // broadcast ends, so it can still receive calls from that broadcast.
            ListenersToRemove.Add (listener);
        } else {
            InteractiveObjectListeners.Remove (listener);
        }
    }

    static void AddListeners () {
        InteractiveObjectListeners.UnionWith (ListenersToAdd);
        ListenersToAdd.Clear ();
    }

    static void RemoveListeners () {
        foreach (var listener in ListenersToRemove) {
            InteractiveObjectListeners.Remove (listener);
        }

        ListenersToRemove.Clear ();
    }

    public static void OnInteractiveObjectKilled (IInteractiveObject interactiveObject) {
        if (Global.Instance == null || CombatCamera.Instance == null) {
            return;
        }

        // Only the outermost broadcast clears the flag and flushes the pending sets, so a callback
        // that raises another event cannot change the set that the outer loop is walking.
        bool iteratorRest = _isIterating;
        _isIterating = true;
        foreach (var listener in InteractiveObjectListeners) {
            listener.OnInteractiveObjectKilled (interactiveObject);
        }

        if (!iteratorRest) {
            _isIterating = false;
            // Because removals come before additions, a listener that is removed and re-added
            // during a broadcast ends up registered, and so does one that is added and then
            // removed.
            RemoveListeners ();
            AddListeners ();
        }
    }

    public static void OnInteractiveObjectDestoyed (IInteractiveObject interactiveObject) {
        if (Global.Instance == null || CombatCamera.Instance == null) {
            return;
        }

        bool iteratorRest = _isIterating;
        _isIterating = true;
        foreach (var listener in InteractiveObjectListeners) {
            listener.OnInteractiveObjectDestroyed (interactiveObject);
        }

        if (!iteratorRest) {
            _isIterating = false;
            RemoveListeners ();
            AddListeners ();
        }
    }

    public static void OnInteractiveObjectHurt (IInteractiveObject interactiveObject) {
        bool iteratorRest = _isIterating;
        _isIterating = true;
        foreach (var listener in InteractiveObjectListeners) {
            listener.OnInteractiveObjectHurt (interactiveObject);
        }

        if (!iteratorRest) {
            _isIterating = false;
            RemoveListeners ();
            AddListeners ();
        }
    }

    public static void OnInteractiveObjectStarted (IInteractiveObject interactiveObject) {
        bool iteratorRest = _isIterating;
        _isIterating = true;
        foreach (var listener in InteractiveObjectListeners) {
            listener.OnInteractiveObjectStarted (interactiveObject);
        }

        if (!iteratorRest) {
            _isIterating = false;
            RemoveListeners ();
            AddListeners ();
        }
    }

    public static void Clear () {
        // Drops pending changes as well as the live listeners.
        InteractiveObjectListeners.Clear ();
        ListenersToAdd.Clear ();
        ListenersToRemove.Clear ();
    }
}
