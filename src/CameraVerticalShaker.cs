/*
 * Pitches the transform back and forth around the X axis as a camera shake. After the profile's
 * delay, Update rotates by the change in PingPong angle each frame, counts the total time down and
 * calls Stop at zero.
 */
using UnityEngine;

public class CameraVerticalShaker : CameraShakerBase<CameraVerticalShakerProfile>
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
        _angularVelocity = _targetAngle * Profile.SideSwitchCount / Profile.DurationForOneSide;
    }

    public override void Stop()
    {
        // Sets the absolute rotation back to identity rather than undoing the shake, then removes
        // only this component, not its game object.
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

        transform.rotation *= Quaternion.Euler(deltaAngle, 0f, 0f);

        _timer -= Time.deltaTime;

        if (_timer <= 0f)
        {
            Stop();
        }
    }
}
