/*
 * Camera settings asset; MoveTime is the level-glide duration in seconds.
 */
using UnityEngine;

public class MainMenuCameraControllerProfile : ScriptableObject
{
    public float Height;

    public float MoveTime = 1.0f;
}
