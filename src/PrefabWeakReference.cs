/*
 * Weak reference to a GameObject that reloads it from Resources at the given path whenever it is
 * gone.
 */
using UnityEngine;

public class PrefabWeakReference : WeakReference<GameObject>
{
    public PrefabWeakReference(string path) :
        base(() => (GameObject)Resources.Load(path))
    {
    }
}
