/*
 * Falling, breakable props on a 2D arena. Create takes a prop from the object pool and resets its
 * state. Update then drops it with a time-scaled speed curve until it reaches a ground height
 * shared by all props; on landing it moves to the ground layer and plays its landing effects. Each
 * enabled prop registers itself in the controller's shared list. CheckPoint and IsGroundFree
 * search that list by each prop's world-space bounds rectangle. Crash breaks a prop once and
 * returns it to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Объект может быть разрешено разрушить ударом.
/// Объект может и не быть сразу уничтожен, а упасть и стать частью препятствия.
/// </summary>
public class DestructibleObject : MonoBehaviour
{
    /// <summary>
    /// Fall speed in units per second, sampled at the time elapsed since Create; it is multiplied
    /// by the frame delta.
    /// </summary>
    public AnimationCurve FallingSpeed = AnimationCurve.Linear(0f, 2f, 0.5f, 10f);
    public GameObject ParticlesPrefab;
    public GameObject DustPrefab;
    public Texture2D SnowTexture;
    public Rect LocalColliderBounds;
    /// <summary>
    /// Layer a prop is moved to once it has landed.
    /// </summary>
    public static int GroundLayer = 13;
    public float PosZ = 3.25f;
    public SoundControllerProfile.PropsSounds BreakSound = SoundControllerProfile.PropsSounds.None;

    /// <summary>
    /// Placeholder until Start replaces it with half the camera's screen width at this prop's
    /// depth.
    /// </summary>
    private float _screenHalfDist = 4;

    protected bool CreateShadow = true;

    private bool _isCrashed;
    private bool _isGrounded;
    private Transform _myTransform;
    private float _timer;
    /// <summary>
    /// Static, so every prop lands at the same height: the character's Y as read by the most recent
    /// Awake.
    /// </summary>
    private static float _groundY;
    private Animator _animator;
    /// <summary>
    /// World-space bounds that hit and overlap tests use. It is recomputed only while falling, so a
    /// landed prop keeps the rectangle from its landing frame.
    /// </summary>
    private Rect _colliderBounds = new Rect();

    public bool IsOnScreen
    {
        get
        {
            // Visible when the horizontal gap to the character is under half the screen width plus
            // the prop's width.
            return Mathf.Abs(transform.position.x - Global.Instance.Character.Pos.x) < _screenHalfDist + _colliderBounds.size.x;
        }
    }

    protected virtual void Awake()
    {
        _myTransform = transform;
        if (Global.Instance.Character != null)
        {
            _groundY = Global.Instance.Character.Pos.y;
        }
        _animator = GetComponent<Animator>();

        MaterialHandler material = gameObject.GetComponent<MaterialHandler>();
        if (material == null)
        {
            material = gameObject.AddComponent<MaterialHandler>();
        }
        // Ensures a material handler exists and tags it as a prop, adding one if the prefab lacks
        // it.
        material.ObjectType = CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType.Props;
    }

    protected virtual void OnEnable()
    {
        if (DestructibleObjectsController.Instance != null)
        {
            DestructibleObjectsController.Instance.AllDestructibleObjects.Add(this);
        }
    }

    protected virtual void OnDisable()
    {
        if (DestructibleObjectsController.Instance != null)
        {
            DestructibleObjectsController.Instance.AllDestructibleObjects.Remove(this);
        }
    }

    protected virtual void Start()
    {
        _screenHalfDist = CombatCamera.Instance.GetScreenWidth(transform.position.z) / 2f;
        if (FallingSpeed.length == 0)
        {
            // An empty curve would make the prop fall at zero speed, so it is replaced with a
            // constant speed of 9.
            FallingSpeed = AnimationCurve.Linear(0f, 9f, 0.5f, 9f);
        }

        Vector3 pos = _myTransform.position;
        pos.z = PosZ;
        _myTransform.position = pos;

        if (SnowTexture != null && Global.Instance.CurrentLevel.Layer.DefaultBackType == CommonMaterialPropertiesMap.EventTypeMap.EventType.MountainDefault)
        {
            GetComponentInChildren<Renderer>().sharedMaterial.mainTexture = SnowTexture;
        }


    }

    /// <summary>
    /// Falls until landed. After landing it returns at once, so no further movement or bounds
    /// updates happen until Create resets the flag.
    /// </summary>
    protected virtual void Update()
    {
        if (_isGrounded)
        {
            return;
        }
        float timeDelta = TimeWarpContoller.Instance.EnemyDeltaTime;
        _timer += timeDelta;
        Vector3 pos = _myTransform.position;
        // The new Y is clamped to the ground so a large frame delta cannot push the prop below it.
        if (pos.y > _groundY)
        {
            pos.y -= FallingSpeed.Evaluate(_timer) * timeDelta;
            if (pos.y < _groundY)
            {
                pos.y = _groundY;
            }
            _myTransform.position = pos;
        }
        if (pos.y <= _groundY)
        {
            _isGrounded = true;
            gameObject.layer = GroundLayer;
            // Sound and camera shake happen only if the prop is near the character; the dust
            // effect and animator start regardless.
            if (IsOnScreen)
            {
                SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Props, (int)SoundControllerProfile.PropsSounds.NewFall);
                CombatCamera.Instance.OnShakeEvent(CameraShakerMap.ShakeEvent.PropsFall);
            }

            FxController.Instance.StartEffect(DustPrefab, transform, null);
            if (_animator != null)
            {
                _animator.enabled = true;
            }
        }

        UpdateBounds(pos);
    }

    protected void UpdateBounds(Vector2 pos)
    {
        _colliderBounds = LocalColliderBounds;
        // Centres the local rectangle on the position. Example: local (0,0) size 2×4 at pos (10,1)
        // gives xMin 9, yMin −1, size 2×4.
        _colliderBounds.position = _colliderBounds.position + pos - _colliderBounds.size / 2;
    }

    public virtual void Crash(UnitBase.Side flightDirection)
    {
        // A second hit on the same prop does nothing, so sound, effects and callbacks happen once
        // per life.
        if (_isCrashed)
        {
            return;
        }
        _isCrashed = true;

        if (BreakSound != SoundControllerProfile.PropsSounds.None)
        {
            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Props, (int) BreakSound);
        }

        DestructibleObjectsController.Instance.DestructibleObjectCrashed(this);

        if (ParticlesPrefab != null)
        {
            // Particles face right for a right-flying hit and are turned 180° about Y otherwise.
            Quaternion flightDir = flightDirection == UnitBase.Side.Right ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(0, 180, 0);
            FxController.Instance.StartEffect(ParticlesPrefab, null, transform.position, flightDir);
        }
        if (SurvivalController.Instance != null)
        {
            SurvivalController.Instance.OnDestructibleObjectCrashed();
        }

        CallDestroy();
    }

    /// <summary>
    /// Создать объект бросания на аене
    /// </summary>
    public static DestructibleObject Create(GameObject prefab, float spawnX)
    {
        // Spawns above the ground at the default depth; Start later sets Z to PosZ.
        Vector3 pos = new Vector3(spawnX, 3, 3.25f);
        GameObject newObject = ObjectPool.GetObject("Props" + prefab.name, null, prefab, pos, Quaternion.identity);
        DestructibleObject destructObject = newObject.GetComponent<DestructibleObject>();
        // Pooled objects keep their old field values, so the crash, ground and timer state is
        // reset here and the animator stays off until landing.
        if (destructObject._animator != null)
        {
            destructObject._animator.enabled = false;
        }
        destructObject._isCrashed = false;
        destructObject._isGrounded = false;
        destructObject._timer = 0;
        if (destructObject.CreateShadow)
        {
            ShadowMap.Instance.SetShadow(destructObject.transform);
        }

        return destructObject;
    }

    public virtual void CallDestroy()
    {
        ObjectPool.FreeObject(gameObject);
    }


    public static DestructibleObject CheckPoint(Vector2 point)
    {
        foreach (DestructibleObject obj in DestructibleObjectsController.Instance.AllDestructibleObjects)
        {
            // Returns the first registered prop whose bounds contain the point, in list order, or
            // null.
            if (obj._colliderBounds.Contains(point))
            {
                return obj;
            }
        }
        return null;
    }

    /// <summary>
    /// Проверить чувствительню область на каждом досигаемом объекте ландшафта
    /// </summary>
    public bool IsGroundFree()
    {
        // Refreshes this prop's bounds and stretches them 100 units up and down, so any other prop
        // in the same horizontal span counts as blocking.
        UpdateBounds(transform.position);
        Rect bounds = _colliderBounds;
        bounds.yMin -= 100;
        bounds.yMax += 100;
        foreach (DestructibleObject obj in DestructibleObjectsController.Instance.AllDestructibleObjects)
        {
            if (obj == this)
            {
                continue;
            }
            if (obj._colliderBounds.Overlaps(bounds))
            {
                return false;
            }
        }

        return true;
    }

    void OnDrawGizmosSelected()
    {
        Vector3 pos = transform.position;
        // In edit mode there is no Update, so the bounds are computed from the current transform
        // for drawing.
        if(!Application.isPlaying)
        {
            UpdateBounds(pos);
        }
        Gizmos.DrawWireCube(new Vector3(_colliderBounds.center.x, _colliderBounds.center.y, pos.z), new Vector3(_colliderBounds.size.x, _colliderBounds.size.y, 0));
    }
}
