/*
 * Hooks a pool calls when it stores an element, when it hands one out again, and when it creates
 * an uninitialized one.
 */
using JetBrains.Annotations;

public interface IObjectPoolElement {
    void OnStoringInPool();

    void OnGrabbedFromPool();

    void OnUninitializedObjectCreated();
}
