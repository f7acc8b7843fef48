/*
 * Lazily created, weakly held reference. Prefab returns the live target or rebuilds it with the
 * creation function. Each new object is registered with WeakReferenceManager, which holds it
 * strongly for a short time.
 */
using System;
using UnityEngine;

public class WeakReference<T> where T : class
{
    private readonly Func<T> _creationFunc;
    private WeakReference _ref = new WeakReference(null);

    public WeakReference(Func<T> creationFunc)
    {
        _creationFunc = creationFunc;
    }

    public T Prefab
    {
        get
        {
            var target = _ref.Target as T;
            // The UnityEngine.Object comparison also treats destroyed Unity objects as gone.
            if (target == null || (target as UnityEngine.Object) == null)
            {
                T t = _creationFunc.Invoke();
                if (t == null)
                {
                    // A null result is logged but is still stored and registered.
                    Debug.LogError("WeakReference<" + typeof(T).Name + ">: target == null");
                }

                _ref = new WeakReference(t);
                WeakReferenceManager.Register(t);
                return t;
            }
            return target;
        }
    }

    public static implicit operator T(WeakReference<T> r)
    {
        // A null wrapper converts to null instead of throwing.
        return r == null ? null : r.Prefab;
    }
}
