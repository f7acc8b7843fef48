/*
 * Settings for an angular camera shake; ShakerType makes the base CreateShaker add a
 * CameraAngularShaker.
 */
using System;
using UnityEngine;

public class CameraAngularShakerProfile : CameraShakerBaseProfile
{
    public float Angle = 15.0f;
    public int SideSwitchCount = 2;

    public float DurationForOneSide = 0.2f;

    public override Type ShakerType { get { return typeof(CameraAngularShaker); } }
}
