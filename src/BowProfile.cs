/*
 * Bow-specific weapon settings, including the prefab that ArrowAnimator spawns as the pulled
 * arrow.
 */
using UnityEngine;

public class BowProfile : WeaponProfile
{
    public GameObject ArrowPullPrefab;
    public string AttachPointName = "rig_chest";
    public float ArrowY = 0.85f;
    public Vector3 AttachedArrowPosition;
    public Vector3 AttachedArrowRotation;
}
