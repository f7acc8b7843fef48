/*
 * Notified when an interactive object starts, is hurt, is killed or is destroyed; NotNull marks
 * that each argument must not be null.
 */
using JetBrains.Annotations;
public interface IInteractiveObjectListener {
    void OnInteractiveObjectKilled([NotNull]IInteractiveObject interactiveObject);
    void OnInteractiveObjectDestroyed([NotNull]IInteractiveObject interactiveObject);
    void OnInteractiveObjectHurt([NotNull]IInteractiveObject interactiveObject);
    void OnInteractiveObjectStarted([NotNull]IInteractiveObject interactiveObject); 
}
