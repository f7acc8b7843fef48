/*
 * Keeps a pulled-arrow object between two bow points on the parent character each frame.
 * LateUpdate decides whether to destroy, create or show the arrow. CreateArrow spawns it from the
 * bow profile's prefab and caches the points. DestroyArrow releases it, and disabling the
 * component does too.
 */
using System.Linq;
using UnityEngine;

public class ArrowAnimator : MonoBehaviour
{
    private Unit _lastUnit;
    private GameObject _arrow;
    private Transform _rootPoint;
    private Transform _stringPoint;

    // Mark: Unity Events

    private void OnDisable()
    {
        DestroyArrow();
    }

    private void LateUpdate()
    {
        var unit = GetComponentInParent<MainCharacter>();
        if (_arrow != null)
        {
            // The arrow is rebuilt when the parent character disappears or changes, so it never
            // keeps the old character's points.
            if (unit == null || unit != _lastUnit)
            {
                this.DestroyArrow();
            }
        }

        if (_arrow == null && unit != null)
        {
            this.CreateArrow();
        }

        if (_arrow != null)
        {
            // With no weapon in hand the arrow is hidden rather than destroyed. CreateArrow also
            // accepts the back weapon, so the arrow can exist while inactive.
            _arrow.SetActive(unit != null && unit.CurrentWeapon != null);

            Vector3 rootPoint = _rootPoint.position;
            Vector3 stringPoint = _stringPoint.position;

            _arrow.transform.position = stringPoint;
            // Aims the arrow along the root-to-string direction, with world up as the roll
            // reference.
            _arrow.transform.rotation = Quaternion.LookRotation(stringPoint - rootPoint, new Vector3(0, 1, 0));
        }

        _lastUnit = unit;
    }

    // Mark: Internal

    private void CreateArrow()
    {
        var unit = GetComponentInParent<Unit>();

        if (unit == null)
        {
            return;
        }

        // Falls back to the back weapon so the arrow can be built before a weapon is held.
        var weapon = unit.CurrentWeapon != null ? unit.CurrentWeapon : unit.BackWeapon;

        if (unit.FxEventMap.FxPointMap.TryGetValue(FxEventMapProfile.FxPoint.BowRoot, out var rootPoints) &&
            rootPoints.Any() &&
            unit.FxEventMap.FxPointMap.TryGetValue(FxEventMapProfile.FxPoint.BowString, out var stringPoints) &&
            stringPoints.Any() &&
            weapon != null)
        {
            var profile = weapon.Profile as BowProfile;
            if (profile == null || profile.ArrowPullPrefab == null)
            {
                return;
            }

            // Only the first transform of each point list is used.
            _rootPoint = rootPoints[0];
            _stringPoint = stringPoints[0];

            var rootPointPosition = _rootPoint.position;
            var stringPointPosition = _stringPoint.position;

            _arrow = Instantiate(
                profile.ArrowPullPrefab,
                stringPointPosition,
                Quaternion.LookRotation(stringPointPosition - rootPointPosition));
        }
    }

    private void DestroyArrow()
    {
        if (_arrow != null)
        {
            Destroy(_arrow);
            // Clearing the field lets LateUpdate create a new arrow on the next frame.
            _arrow = null;
        }
    }
}
