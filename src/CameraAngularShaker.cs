/*
 * Rolls the transform back and forth around the Z axis as a camera shake. Start turns the profile
 * into a speed and a total time. Update waits out the delay and applies per-frame angle changes.
 * Stop resets the rotation and removes the component when the time runs out.
 */
using UnityEngine;

public class CameraAngularShaker : CameraShakerBase<CameraAngularShakerProfile>
{
    private float _timer;
    private float _currentAngle;
    private float _targetAngle;
    private float _angularVelocity;

    private float _delayTimer;

    private void Start()
    {
        _delayTimer = Profile.Delay;
        _timer = Profile.DurationForOneSide * Profile.SideSwitchCount;
        _currentAngle = 0f;
        _targetAngle = Random.Range(0, 100) % 2 == 0 ? -Profile.Angle : Profile.Angle;
        // Example: Angle 2 with four switches of 0.1 seconds gives ±80 degrees per second over 0.4
        // seconds. An even random roll makes the first swing negative.
        _angularVelocity = _targetAngle * Profile.SideSwitchCount / Profile.DurationForOneSide;
    }

    public override void Stop()
    {
        transform.rotation = Quaternion.identity;
        Destroy(this);
    }

    private void Update()
    {
        _delayTimer -= Time.deltaTime;
        if (_delayTimer > 0f)
            return;

        if (_timer <= 0f)
            return;

        float prevAngle = MathUtil.PingPong(_currentAngle, -Profile.Angle, Profile.Angle);
        _currentAngle += Time.deltaTime * _angularVelocity;
        float angle = MathUtil.PingPong(_currentAngle, -Profile.Angle, Profile.Angle);

        float deltaAngle = angle - prevAngle;

        // Only the change between successive PingPong values is applied, so the shake adds onto
        // the current rotation.
        transform.rotation *= Quaternion.Euler(0f, 0f, deltaAngle);

        _timer -= Time.deltaTime;

        if (_timer <= 0f)
        {
            Stop();
        }
    }
}
