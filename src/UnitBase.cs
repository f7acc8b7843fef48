/*
 * Base class for pooled scene units. It keeps its own copy of the position and writes it to the
 * transform in LateUpdate, so units are moved through Pos rather than through the transform.
 * Subclasses supply IsDead and IsDestroyed and may extend the Unity and pool callbacks.
 */
using JetBrains.Annotations;
using UnityEngine;

public abstract class UnitBase : MonoBehaviour, IObjectPoolElement
{
    public enum Side { Left, Right }

    private Vector3 _cachedPos;

    public Vector3 Pos
    {
        get { return _cachedPos; }
        set { _cachedPos = value; }
    }

    public Side Orientation { get; protected set; }

    public Side GetOrientationTo([NotNull] ISceneObject target)
    {
        // A target at exactly the same x counts as Right.
        return target.Pos.x - Pos.x >= 0 ? Side.Right : Side.Left;
    }

    public abstract bool IsDead { get; }
    public abstract bool IsDestroyed { get; }

    protected virtual void Awake()
    {
        _cachedPos = transform.position;
        // Every child renderer is moved to the Dynamics layer on creation.
        GameObjectUtility.SetRendererLayerRecursive(gameObject, LayerMask.NameToLayer("Dynamics"));
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    protected virtual void LateUpdate()
    {
        UpdateCachedPos();
    }

    protected virtual void UpdateCachedPos()
    {
        // Overwrites any direct transform change made during the frame with the cached value.
        transform.position = _cachedPos;
    }

    public virtual void OnStoringInPool()
    {
    }

    public virtual void OnGrabbedFromPool()
    {
        // Resyncs the cache from the transform so the next LateUpdate does not snap the unit back
        // to its pre-pool position.
        Pos = transform.position;
    }

    public virtual void OnUninitializedObjectCreated()
    {
    }
}
