/*
 * Spins RotationTarget around its local Y axis from horizontal drag input. Drag callbacks set a
 * spin speed, and Update applies that speed every frame while decaying it. A pointer that is held
 * down but not moving stops the spin.
 */
using UnityEngine;
using Rewired;

public class CharacterRotator : MonoBehaviour 
{
    public GameObject RotationTarget;
    public float RotationAccel = 10;
    public float DragLerp = 0.5f;
    public float SpeedLerp = 0.5f;

    private float _rotationSpeed;
    private int _oldMouseX;
    private bool _isDragging;

    private void OnDrag(Vector2 delta)
    {
        // Eases the speed halfway (the default DragLerp) toward the negated drag delta times
        // RotationAccel. Example: from 0 with delta.x 4, the target is -40, so the speed becomes
        // -20.
        _rotationSpeed = Mathf.Lerp(_rotationSpeed, -delta.x * RotationAccel, DragLerp);
    }

    private void OnDragStart()
    {
        _isDragging = true;
    }

    private void OnDragEnd()
    {
        _isDragging = false;
    }

    private void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            // A new press stops any spin that is still coasting.
            _rotationSpeed = 0;
        }
    }

    private void Update()
    {
        // The proportional lerp alone would only approach zero. The extra MoveTowards of 1 per
        // second makes the speed actually reach zero.
        _rotationSpeed = Mathf.Lerp(_rotationSpeed, 0, SpeedLerp * Time.deltaTime);
        _rotationSpeed = Mathf.MoveTowards(_rotationSpeed, 0, 1 * Time.deltaTime);

        var rot = RotationTarget.transform.localRotation;
        // The speed is in degrees per second, so it is scaled by the frame time.
        rot *= Quaternion.Euler(0, _rotationSpeed * Time.deltaTime, 0);
        RotationTarget.transform.localRotation = rot;

        var mousePos = ReInput.controllers.Mouse.screenPosition;


        // While dragging, an unchanged rounded mouse X means the pointer is resting, so the spin
        // stops.
        if (_isDragging && (_oldMouseX == Mathf.RoundToInt(mousePos.x)))
        {
            _rotationSpeed = 0;
        }

        // This is stored after the comparison so that the next frame compares against this frame's
        // position.
        _oldMouseX = Mathf.RoundToInt(mousePos.x);
    }
}
