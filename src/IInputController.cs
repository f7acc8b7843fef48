/*
 * Holds the input listeners, which can be added, removed, counted and enumerated.
 */
using System.Collections.Generic;

public interface IInputController {
    int ListenersCount { get; }
    IEnumerable<IInputListener> InputListeners { get; }

    void AddInputListener(IInputListener inputListener);
    void RemoveInputListener(IInputListener inputListener);
}
