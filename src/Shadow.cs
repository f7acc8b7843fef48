using UnityEngine;

/// <summary>
/// A blob shadow on the ground under its target. It goes back to its ShadowMap when freed, or by
/// itself once the target is gone or switched off.
/// </summary>
public class Shadow : MonoBehaviour
{
    private ShadowMap _shadowMap;
    private Transform _target;

    public void Follow(ShadowMap shadowMap, Transform target)
    {
        _shadowMap = shadowMap;
        _target = target;
        UpdatePosition();
    }

    public void Free()
    {
        _target = null;
        if (_shadowMap != null)
        {
            _shadowMap.ReturnShadow(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void LateUpdate()
    {
        if (_target == null || !_target.gameObject.activeInHierarchy)
        {
            Free();
            return;
        }

        UpdatePosition();
    }

    private void UpdatePosition()
    {
        if (_target == null)
        {
            return;
        }

        var groundY = Global.Instance != null ? Global.Instance.StartCharacterPosition.y : transform.position.y;
        var position = _target.position;
        transform.position = new Vector3(position.x, groundY, position.z);
    }
}
