/*
 * Makes a renderer's _Blink shader value wander randomly between 0 and 1. The value moves toward a
 * random target at a random speed of 2 to 4 per character-time second, and a new target is picked
 * once it reaches or passes the old one.
 */
using UnityEngine;

public class Blinker : MonoBehaviour
{
    private Material _blinkMaterial;
    private int _blinkPropertyId;

    private float _value;
    private float _targetValue;
    private float _changeVelocity;

    private void Start()
    {
        _blinkPropertyId = Shader.PropertyToID("_Blink");

        // A component whose material lacks _Blink removes itself.
        if (GetComponent<Renderer>() == null || GetComponent<Renderer>().material == null || !GetComponent<Renderer>().material.HasProperty(_blinkPropertyId))
        {
            Destroy(this);
            return;
        }

        _blinkMaterial = GetComponent<Renderer>().material;
        _value = 0;

        RecalcBlink();
    }

    private void RecalcBlink()
    {
        _targetValue = UnityEngine.Random.Range(0f, 1f);
         _changeVelocity = _targetValue > _value ? UnityEngine.Random.Range(2f, 4f) : UnityEngine.Random.Range(-4f, -2f);
    }

    private void Update()
    {
        if (_blinkMaterial == null)
            return;

        var prevValue = _value;
        _value += TimeWarpContoller.Instance.CharacterDeltaTime * _changeVelocity;

        // A sign change in the distance to the target means it was reached or crossed this frame;
        // e.g. target 0.5 with values 0.4 then 0.6 gives 0.1 × -0.1 < 0.
        if ((_targetValue - _value) * (_targetValue - prevValue) <= 0)
            RecalcBlink();

        _value = Mathf.Clamp01(_value);

        _blinkMaterial.SetFloat(_blinkPropertyId, _value);
    }
}
