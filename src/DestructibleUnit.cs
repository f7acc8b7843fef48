using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An enemy frozen into a block of ice. It rises to the depth of the props and can be crashed like
/// one; crashing it removes the frost effects and bursts the ice.
/// </summary>
public class DestructibleUnit : DestructibleObject
{
    private const float DefaultHeight = 2f;

    private float _targetZ;
    private float _riseSpeed;
    private bool _isBroken;
    private List<FxController.ParticleSystemContainer> _frozenFx = new List<FxController.ParticleSystemContainer>();

    /// <summary>
    /// The skill that froze the enemy.
    /// </summary>
    public AbstractBuff Owner { get; private set; }

    /// <summary>
    /// Turns the enemy's object into a destructible unit. The caller removes the Enemy component.
    /// </summary>
    public static DestructibleUnit Create(Enemy enemy, float targetZ, float riseSpeed, AbstractBuff owner, List<FxController.ParticleSystemContainer> frozenFx)
    {
        var topPoint = enemy.FxEventMap != null ? enemy.FxEventMap.GetTransformByType(FxEventMapProfile.FxPoint.UnitTop) : null;
        var height = topPoint != null ? Mathf.Max(topPoint.position.y - enemy.Pos.y, 0.1f) : DefaultHeight;
        var width = enemy.ColliderRadius * 2f;

        var destructibleUnit = enemy.gameObject.AddComponent<DestructibleUnit>();
        // The bounds stand on the unit's feet.
        destructibleUnit.LocalColliderBounds = new Rect(0f, height / 2f, width, height);
        // Start keeps the depth the unit has; Update takes it to the target.
        destructibleUnit.PosZ = enemy.Pos.z;
        destructibleUnit._targetZ = targetZ;
        destructibleUnit._riseSpeed = riseSpeed;
        destructibleUnit.Owner = owner;
        if (frozenFx != null)
        {
            destructibleUnit._frozenFx = frozenFx;
            // The frost stays on the block until it is crashed.
            foreach (var effect in frozenFx)
            {
                if (effect != null)
                {
                    effect.Unlimited = true;
                }
            }
        }

        destructibleUnit.UpdateBounds(enemy.Pos);
        return destructibleUnit;
    }

    protected override void Update()
    {
        var pos = transform.position;
        if (pos.z < _targetZ && _riseSpeed > 0f && !float.IsInfinity(_riseSpeed))
        {
            pos.z = Mathf.Min(pos.z + _riseSpeed * TimeWarpContoller.Instance.EnemyDeltaTime, _targetZ);
        }
        else if (pos.z != _targetZ)
        {
            pos.z = _targetZ;
        }

        transform.position = pos;
        UpdateBounds(pos);
    }

    public override void Crash(UnitBase.Side flightDirection)
    {
        if (_isBroken)
        {
            return;
        }

        _isBroken = true;
        RemoveFrozenFx();

        var profile = Global.Instance != null ? Global.Instance.DestructibleObjectsProfile : null;
        if (profile != null && profile.IceExplosionPrefab != null && FxController.Instance != null)
        {
            FxController.Instance.StartEffect(profile.IceExplosionPrefab, null, transform.position, Quaternion.identity, true);
        }

        base.Crash(flightDirection);
    }

    public override void CallDestroy()
    {
        RemoveFrozenFx();
        base.CallDestroy();
    }

    private void RemoveFrozenFx()
    {
        if (FxController.Instance != null)
        {
            foreach (var effect in _frozenFx)
            {
                // One that is no longer unlimited was freed already, as by FxController.Reset.
                if (effect != null && effect.Unlimited)
                {
                    FxController.Instance.RemoveFx(effect);
                }
            }
        }

        _frozenFx.Clear();
    }
}
