/*
 * Combat camera settings: field-of-view targets for boss fights and death animations, limits on
 * how fast the view changes, placement offsets, and the shake map to use.
 */
using UnityEngine;

public class CombatCameraProfile : ScriptableObject {
    public float BossFightFov = 40.0f;
    public float CriticalDeathFov = 40.0f;
    public float IntermediateDeathAnimationFov = 40.0f;
    public float FovChangeDuration = 1.0f;
	public float MaxFovChangeSpeed = 10.0f;
    public float ZShift = 2.5f;
    public float Height = 0.555f;
    public float MoveSpeedMultiplier = 1.0f;
    public float SceneWidth = 7.0f;

    public CameraShakerMap ShakerMap;
}
