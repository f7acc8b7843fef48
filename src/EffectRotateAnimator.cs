/*
 * Spins the object each frame by x, y and z degrees per second, timed by the TimeWarpContoller
 * particle clock. When randomRotate is set, each axis rate instead swings sinusoidally between
 * minus and plus its value, offset by a random phase. With animatePosition set, it also scales the
 * object uniformly by a curve evaluated at the accumulated particle time.
 */
using UnityEngine;

public class EffectRotateAnimator : MonoBehaviour
{
    public int x = 100;
    public int y = 150;
    public int z = 200;

    public bool randomRotate;

    public bool animatePosition;

    public AnimationCurve positionByCenter = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    float _startTime;
    float _time;

    float _phaseX;
    float _phaseY;
    float _phaseZ;

    void Start ()
    {
        // With int arguments Random.Range returns 0 to 9, so each axis gets its own whole-number
        // phase and the axes drift out of step.
        _phaseX = Random.Range(0, 10);
        _phaseY = Random.Range(0, 10);
        _phaseZ = Random.Range(0, 10);
    }

    void Update ()
    {
        // Accumulated particle time drives both the sine phases and the scale curve.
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
            var elapsed = _time - _startTime;
            // Using the same curve value on all three axes keeps the scale uniform; the default
            // curve goes from 0 at time 0 to 1 at time 1.
            transform.localScale = new Vector3(positionByCenter.Evaluate(elapsed), positionByCenter.Evaluate(elapsed), positionByCenter.Evaluate(elapsed));
        }
    }

    void UpdateRandomRotation()
    {
        var deltaTime = TimeWarpContoller.Instance.ParticleDeltaTime;

        transform.Rotate(
            deltaTime * Mathf.Sin(_time + _phaseX) * x,
            deltaTime * Mathf.Sin(_time + _phaseY) * y,
            deltaTime * Mathf.Sin(_time + _phaseZ) * z
        );
    }

    void UpdateRotation()
    {
        var deltaTime = TimeWarpContoller.Instance.ParticleDeltaTime;

        transform.Rotate(
            deltaTime * x,
            deltaTime * y,
            deltaTime * z
        );
    }
}
