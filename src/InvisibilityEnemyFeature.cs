/*
 * Makes a living enemy fade in and out along the profile's visibility curve, setting dissolve to
 * one minus the curve value and the hit hint alpha to the value itself. Each enemy starts at a
 * random point within the curve's key range. On death, full visibility is restored and the feature
 * removes itself.
 */
using System.Linq;
using UnityEngine;

public class InvisibilityEnemyFeature : EnemyFeatureBase<InvisibilityEnemyFeatureProfile>
{
    MaterialHandler _materialHandler;
    
    float _currentCurveTime;

    private void Start()
    {
        _materialHandler = GetComponent<MaterialHandler>();
        _currentCurveTime = Random.value * Profile.VisibilityCurve.keys.Max(k => k.time);
    }

    // Update is called once per frame
    private void Update()
    {
        if (!Enemy.IsDead)
        {
            _currentCurveTime += TimeWarpContoller.Instance.EnemyDeltaTime;
            float val = Profile.VisibilityCurve.Evaluate(_currentCurveTime);
            _materialHandler.DissolvePower = 1f - val;
            if (Enemy.HitHint != null)
                Enemy.HitHint.Alpha = val;
        }
        else
        {
            _materialHandler.DissolvePower = 0;
            if (Enemy.HitHint != null)
                Enemy.HitHint.Alpha = 1;
            Destroy(this);
        }
    }
}
