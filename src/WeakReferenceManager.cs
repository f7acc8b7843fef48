/*
 * Keeps objects created by WeakReference<T> strongly reachable for a short grace period so they
 * are not collected right after loading. Register queues each object with the current time and
 * frame. Update removes entries from the front once they are past both limits.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeakReferenceManager : MonoBehaviour
{
    private struct Holder
    {
        public float HoldStartTime;
        public int HoldStartFrame;
        public object Object;

        public Holder(object o, float holdStartTime, int holdStartFrame)
        {
            HoldStartTime = holdStartTime;
            Object = o;
            HoldStartFrame = holdStartFrame;
        }
    }

    private static WeakReferenceManager _instance;

    /// <summary>
    /// An entry must exceed both 10 frames and 0.2 seconds to be released. One registered at time
    /// 1.0 and frame 50 goes once time passes 1.2 and the frame count passes 60.
    /// </summary>
    private const float _holdFrames = 10;
    private const float _holdTime = 0.2f;

    private Queue<Holder> _holders = new Queue<Holder>();

    void Awake()
    {
        _instance = this;
    }

    void Update()
    {
        // && binds tighter than ||, so an entry is dropped when it is old on both counts or its
        // object is null. The loop stops at the first entry that stays, which keeps every entry
        // behind it too.
        while (_holders.Count != 0 && (_holders.Peek().HoldStartTime + _holdTime < Time.time && _holders.Peek().HoldStartFrame + _holdFrames < Time.frameCount || _holders.Peek().Object == null))
        {
            _holders.Dequeue();
        }
    }

    public static void Register(object referencedObject)
    {
        // Without an instance, objects are not held here and depend only on their other
        // references.
        if (_instance != null)
        {
            _instance._holders.Enqueue(new Holder(referencedObject, Time.time, Time.frameCount));
        }
    }
}
