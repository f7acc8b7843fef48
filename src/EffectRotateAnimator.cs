using UnityEngine;

public class EffectRotateAnimator : MonoBehaviour
{
    /// <summary>
    /// Rotation speeds in degrees per second, scaled by the particle time step.
    /// </summary>
    public int x = 100;
    public int y = 150;
    public int z = 200;

    public bool randomRotate;

    public bool animatePosition;

    public AnimationCurve positionByCenter = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    float _startTime;
    float _time;

    float rangeX;
    float rangeY;
    float rangeZ;

    /// <summary>
    /// The integer overload gives whole-number phase offsets from 0 to 9, so the axes swing out of
    /// step.
    /// </summary>
    void Start ()
    {
        rangeX = Random.Range(0, 10);
        rangeY = Random.Range(0, 10);
        rangeZ = Random.Range(0, 10);
    }

    void Update ()
    {
        // Uses the particle time step so effects follow time warp.
        _time += TimeWarpContoller.Instance.ParticleDeltaTime;

        if (randomRotate)
        {
            UpdateRandomRotation();
        }
        else
        {
            UpdateRotation();
        }

        if (animatePosition)
        {
            var percent = _time - _startTime;
            // Scales evenly on all three axes from the curve, sampled at elapsed particle time.
            transform.localScale = new Vector3(positionByCenter.Evaluate(percent), positionByCenter.Evaluate(percent), positionByCenter.Evaluate(percent));
        }
    }

    void UpdateRandomRotation()
    {
        var rotateCache = TimeWarpContoller.Instance.ParticleDeltaTime;

        // Each axis speed swings between plus and minus its base value along a sine curve.
        transform.Rotate(
            rotateCache * Mathf.Sin(_time + rangeX) * x,
            rotateCache * Mathf.Sin(_time + rangeY) * y,
            rotateCache * Mathf.Sin(_time + rangeZ) * z
        );
    }

    void UpdateRotation()
    {
        var rotateCache = TimeWarpContoller.Instance.ParticleDeltaTime;

        transform.Rotate(
            rotateCache * x,
            rotateCache * y,
            rotateCache * z
        );
    }
}
