/*
 * Keeps one scene-wide pool of reusable GameObjects, reached through static methods via the
 * instance stored in Awake. At Start it pre-instantiates inactive copies of prefabs listed in
 * saved usage statistics. GetObject takes a free object queued under a string key, or else one of
 * those pre-created copies, or else a fresh instance; it then positions and activates the object
 * and tracks it as used. FreeObject reverses this: it deactivates the object, parks it under the
 * blood container and queues it as free one frame later. Trim destroys free objects beyond each
 * prefab's preloaded size, and each grab, store and preload notifies the object's
 * IObjectPoolElement components.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FatalFight;
using JetBrains.Annotations;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    /// <summary>
    /// Bookkeeping for one pooled instance: the key of the free queue it returns to, its prefab's
    /// instance ID, and the local transform captured at creation, which GetObject restores when
    /// asked to keep the initial position. Each callback refills the scratch list and forwards the
    /// call to every component that implements IObjectPoolElement; a component that doesn't
    /// implement it gives null from the as cast and is skipped.
    /// </summary>
    struct ObjectPoolElement : IObjectPoolElement
    {
        public readonly string Key;
        public readonly GameObject Object;
        public readonly bool NguiElement;
        public readonly Vector3 InitialPosition;
        public readonly Quaternion InitialRotation;
        public readonly Vector3 InitialScale;
        public readonly int PrefabId;
        /// <summary>
        /// Being a reference, this list is shared by every copy of the struct, and GetComponents
        /// refills it on each callback.
        /// </summary>
        private List<MonoBehaviour> _tempMonoBehaviours;

        public ObjectPoolElement(string key, GameObject o, bool nguiElement, Vector3 initialPosition, Quaternion initialRotation, Vector3 initialScale, int prefabId)
        {
            Key = key;
            Object = o;
            NguiElement = nguiElement;
            InitialPosition = initialPosition;
            InitialRotation = initialRotation;
            InitialScale = initialScale;
            PrefabId = prefabId;
            _tempMonoBehaviours = new List<MonoBehaviour>(8);
        }

        public void OnStoringInPool()
        {
            Object.GetComponents(_tempMonoBehaviours);
            foreach (MonoBehaviour behaviour in _tempMonoBehaviours)
            {
                IObjectPoolElement objectPoolElement = behaviour as IObjectPoolElement;
                if (objectPoolElement != default(IObjectPoolElement))
                    objectPoolElement.OnStoringInPool();
            }
        }

        public void OnGrabbedFromPool()
        {
            Object.GetComponents(_tempMonoBehaviours);
            foreach (MonoBehaviour behaviour in _tempMonoBehaviours)
            {
                IObjectPoolElement objectPoolElement = behaviour as IObjectPoolElement;
                if (objectPoolElement != default(IObjectPoolElement))
                    objectPoolElement.OnGrabbedFromPool();
            }
        }

        public void OnUninitializedObjectCreated()
        {
            Object.GetComponents(_tempMonoBehaviours);
            foreach (MonoBehaviour behaviour in _tempMonoBehaviours)
            {
                IObjectPoolElement objectPoolElement = behaviour as IObjectPoolElement;
                if (objectPoolElement != default(IObjectPoolElement))
                    objectPoolElement.OnUninitializedObjectCreated();
            }
        }
    }


    /// <summary>
    /// Set in Awake and used by every static method, but FreeObject is the only one that checks it
    /// for null.
    /// </summary>
    private static ObjectPool _instance;

    private bool _reportUsages;

    /// <summary>
    /// Free objects waiting for reuse, keyed by the caller's string key rather than by prefab, so
    /// different prefabs requested under one key share a queue.
    /// </summary>
    private Dictionary<string, Queue<ObjectPoolElement>> _freeObjects = new Dictionary<string, Queue<ObjectPoolElement>>();
    /// <summary>
    /// Objects currently handed out; FreeObject pools only objects found here.
    /// </summary>
    private Dictionary<GameObject, ObjectPoolElement> _usedObjects = new Dictionary<GameObject, ObjectPoolElement>();
    /// <summary>
    /// Key = prefab, Values = uninitialized objects.
    /// </summary>
    private Dictionary<GameObject, Stack<GameObject>> _uninitializedObjects = new Dictionary<GameObject, Stack<GameObject>>();

    /// <summary>
    /// Key = prefab instance ID, Value = pool (free + used) size.
    /// </summary>
    private Dictionary<int, int> _prefabIdToPoolSizeMap = new Dictionary<int, int>();



    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        // With pooling disabled nothing is preloaded and the size map stays empty, so Trim treats
        // every prefab as size zero.
        if (GameSettings.DisablePooling)
            return;

        _reportUsages = false;

        ObjectPoolUsageStatistics.TryLoad();
        var stats = ObjectPoolUsageStatistics.GetUsageStats();
        foreach (ObjectPoolUsageStatistics.UsageStat stat in stats)
        {
            if (stat.PoolType != ObjectPoolUsageStatistics.PoolType.Object) continue;

            var uninitializedStack = new Stack<GameObject>();

            GameObject prefab = stat.Prefab;
            if (prefab == null || prefab.CompareTag("NotPooled"))
                continue;

            // Creates about AverageUsages copies, capped at 15: 3.0 gives usages 0, 1 and 2, so
            // three copies, while 2.5 stops when 2 <= 2.49 fails, so two.
            for (int usages = 0; usages <= stat.AverageUsages - 0.01f && usages < 15; usages++)
            {
                // Creating uninitialized object.
                GameObject go = Instantiate(prefab, prefab.transform.localPosition, prefab.transform.localRotation);
                // Appending the instance ID gives each copy a distinct name.
                go.name = go.name.Replace("(Clone)", " ") + go.GetInstanceID();
                go.SetActive(false);
                // Copies stay inactive here until CreateObject pops one for its prefab.
                go.transform.SetParent(Global.Instance.BloodContainer);
                foreach (var objectPoolElement in go.GetComponents<MonoBehaviour>().OfType<IObjectPoolElement>())
                    objectPoolElement.OnUninitializedObjectCreated();
                uninitializedStack.Push(go);
            }

            // Becomes the target size Trim shrinks the pool back to.
            _prefabIdToPoolSizeMap[stat.Prefab.GetInstanceID()] = uninitializedStack.Count;
            _uninitializedObjects[prefab] = uninitializedStack;
        }

        _reportUsages = true;
    }

    private void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    public static void Trim()
    {
        foreach (Queue<ObjectPoolElement> queue in _instance._freeObjects.Values)
        {
            if (queue.Count == 0)
                continue;

            // Every element of a queue is taken to share the first element's prefab ID.
            int prefabId = queue.First().PrefabId;
            int poolSize = 0;
            _instance._prefabIdToPoolSizeMap.TryGetValue(prefabId, out poolSize);

            // The middle term counts dictionary entries, not stack sizes, so it adds one when a
            // preload stack is registered for this prefab.
            int currentUsages =
                queue.Count
                + _instance._uninitializedObjects.Count(kv => kv.Key.GetInstanceID() == prefabId)
                + _instance._usedObjects.Count(kv => kv.Value.PrefabId == prefabId);

            // Example with no preload stack: 4 free, 1 used, pool size 3 gives 5 usages, so this
            // is 4 - 2 = 2 and the loop destroys two, leaving 3. A prefab never preloaded has size
            // 0, so all its free objects go.
            int destroyCountRemain = queue.Count - (currentUsages - poolSize);
            // The start index is read once, so dequeuing inside the loop does not shorten it; when
            // the result exceeds the queue size nothing is destroyed.
            for (int i = queue.Count - 1; i >= 0 && i >= destroyCountRemain; i--)
                Destroy(queue.Dequeue().Object);
        }
    }

    /// <summary>
    /// Does nothing when no pool exists, so the object is then neither pooled nor destroyed.
    /// </summary>
    public static void FreeObject([CanBeNull]GameObject obj)
    {
        if (_instance == null)
            return;

        _instance.StartCoroutine(_instance.FreeObjectCoroutine(obj));
    }

    private IEnumerator FreeObjectCoroutine([CanBeNull]GameObject obj)
    {
        // ReferenceEquals catches only a real null reference; a destroyed Unity object still
        // passes this check.
        if (object.ReferenceEquals(obj, null) || InGameData.Instance == null)
            yield break;

        ObjectPoolElement poolElement;
        // Objects the pool never handed out, or that were already freed or forgotten, are
        // destroyed instead of queued; freeing twice destroys an object that is still queued, and
        // GetObject later skips it.
        if (!_usedObjects.TryGetValue(obj, out poolElement))
        {
            Destroy(obj);
            yield break;
        }

        _usedObjects.Remove(obj);

        // Components are told they are being stored before the pooling check, so they are notified
        // even when the object is then destroyed.
        poolElement.OnStoringInPool();

        if (GameSettings.DisablePooling)
        {
            Destroy(obj);
            yield break;
        }

        if (poolElement.NguiElement)
            NGUITools.SetActive(obj, false);
        else
            obj.SetActive(false);

        obj.transform.SetParent(Global.Instance.BloodContainer);
        // The object joins the free queue only on the next frame, so a GetObject in the same frame
        // cannot reuse it.
        yield return null;

        Queue<ObjectPoolElement> queue;
        if (!_freeObjects.TryGetValue(poolElement.Key, out queue))
        {
            queue = new Queue<ObjectPoolElement>();
            _freeObjects[poolElement.Key] = queue;
        }

        queue.Enqueue(poolElement);
    }

    /// <summary>
    /// Stops tracking an object as used without touching it, so a later FreeObject destroys it
    /// instead of pooling it.
    /// </summary>
    public static void ForgetObject([CanBeNull]GameObject obj)
    {
        if (object.ReferenceEquals(obj, null))
            return;
        _instance._usedObjects.Remove(obj);
    }

    public static bool IsPoolObject([CanBeNull]GameObject obj)
    {
        if (object.ReferenceEquals(obj, null))
            return false;

        // Scans every free queue element by element when the object isn't in use.
        return _instance._usedObjects.ContainsKey(obj)
               || _instance._freeObjects.Values
                   .Any(queue => queue.Any(el => el.Object == obj));
    }

    /// <summary>
    /// Parents to the given GameObject, restores the creation-time local transform and uses NGUI
    /// activation.
    /// </summary>
    [NotNull]
    public static GameObject GetObjectNGUI([NotNull]string key, [NotNull]GameObject parent, [NotNull]GameObject prefab, Action<GameObject> creationFunc = null)
    {
        return _instance.GetObject(key, parent.transform, prefab, Vector3.zero, Quaternion.identity, true, true, creationFunc);
    }

    [NotNull]
    public static GameObject GetObject([NotNull]string key, [CanBeNull]Transform parent, [NotNull]GameObject prefab, Vector3 position, Quaternion rotation, Action<GameObject> creationFunc = null)
    {
        return _instance.GetObject(key, parent, prefab, position, rotation, false, false, creationFunc);
    }

    /// <summary>
    /// The prefab's world position and rotation only seed a new instance; because keepInitialPos is
    /// true, the captured local transform is applied afterwards.
    /// </summary>
    [NotNull]
    public static GameObject GetObject([NotNull]string key, [CanBeNull]Transform parent, [NotNull]GameObject prefab, Action<GameObject> creationFunc = null)
    {
        return _instance.GetObject(key, parent, prefab, prefab.transform.position, prefab.transform.rotation, false, true, creationFunc);
    }

    /// <summary>
    /// Uses the type's full name as the pool key.
    /// </summary>
    [NotNull]
    public static GameObject GetObject<T>([CanBeNull]Transform parent, [NotNull]GameObject prefab, Vector3 position, Quaternion rotation, Action<GameObject> creationFunc = null)
    {
        return _instance.GetObject(typeof(T).FullName, parent, prefab, position, rotation, false, false, creationFunc);
    }

    [NotNull]
    public static GameObject GetObject<T>([CanBeNull]Transform parent, [NotNull]GameObject prefab, Action<GameObject> creationFunc = null)
    {
        return _instance.GetObject(typeof(T).FullName, parent, prefab, prefab.transform.position, prefab.transform.rotation, false, true, creationFunc);
    }

    [NotNull]
    private GameObject GetObject([NotNull]string key, [CanBeNull]Transform parent, [NotNull]GameObject prefab, Vector3 position, Quaternion rotation, bool nguiInstantiation, bool keepInitialPos, Action<GameObject> creationFunc = null)
    {
        Queue<ObjectPoolElement> queue;
        ObjectPoolElement ret = default(ObjectPoolElement);
        // When nothing is free under the key, an object is created at once, and the loop below
        // does nothing.
        if (!_freeObjects.TryGetValue(key, out queue) || queue.Count == 0)
            ret = CreateObject(key, parent, prefab, position, rotation, nguiInstantiation, creationFunc);

        // Unity reports destroyed objects as equal to null, so free entries whose object was
        // destroyed meanwhile are discarded here.
        while (ret.Object == default(GameObject) && queue != null && queue.Count != 0)
            ret = queue.Dequeue();

        // Reached when every queued entry had been destroyed.
        if (ret.Object == default(GameObject))
            ret = CreateObject(key, parent, prefab, position, rotation, nguiInstantiation, creationFunc);

        // SetParent keeps the world transform, which the branch below then overrides.
        ret.Object.transform.SetParent(parent);
        if (keepInitialPos)
        {
            // These values were captured in CreateObject, relative to whatever parent the object
            // had then.
            ret.Object.transform.localPosition = ret.InitialPosition;
            ret.Object.transform.localRotation = ret.InitialRotation;
            ret.Object.transform.localScale = ret.InitialScale;
        }
        else
        {
            ret.Object.transform.position = position;
            ret.Object.transform.rotation = rotation;
        }

        if (nguiInstantiation)
            NGUITools.SetActive(ret.Object, true);
        else
            ret.Object.SetActive(true);
        // Components are notified only after activation.
        ret.OnGrabbedFromPool();

        _usedObjects[ret.Object] = ret;

        return ret.Object;
    }

    /// <summary>
    /// Only called when no usable free object exists, so creationFunc runs for new or preloaded
    /// objects and never for reused ones.
    /// </summary>
    private ObjectPoolElement CreateObject([NotNull]string key, [CanBeNull]Transform parent, [NotNull]GameObject prefab, Vector3 position, Quaternion rotation, bool nguiInstantiation, Action<GameObject> creationFunc = null)
    {
        GameObject o;
        Stack<GameObject> poolStack;
        // Preloaded copies are looked up by prefab, not by key, and are still inactive; GetObject
        // activates them.
        if (_uninitializedObjects.TryGetValue(prefab, out poolStack) && poolStack.Count != 0)
        {
            o = poolStack.Pop();
            o.transform.position = position;
            o.transform.rotation = rotation;
        }
        else
        {
            // A fresh instance has no parent until GetObject sets one.
            o = Instantiate(prefab, position, rotation);
            o.name = o.name.Replace("(Clone)", " ") + o.GetInstanceID();
        }

        if (nguiInstantiation && parent != null)
        {
            Transform t = o.transform;
            // Parents to the pool's own transform, not to parent, and zeroes the local transform.
            // These zero, identity and one values are then captured as the initial transform,
            // which GetObjectNGUI restores under the real parent.
            t.parent = transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;

            o.layer = parent.gameObject.layer;
        }

        // Runs before the transform is captured, so local transform changes it makes become the
        // values restored on later grabs.
        if (creationFunc != null)
            creationFunc(o);

        ObjectPoolElement element = new ObjectPoolElement(key, o, nguiInstantiation, o.transform.localPosition, o.transform.localRotation, o.transform.localScale, prefab.GetInstanceID());

        return element;
    }
}
