/*
 * Settings for a horizontal camera shake; ShakerType makes the base CreateShaker add a
 * CameraHorisontalShaker.
 */
using System;
using UnityEngine;

public class CameraHorisontalShakerProfile : CameraShakerBaseProfile
{
    public float Angle = 15.0f;
    public int SideSwitchCount = 2;

    public float DurationForOneSide = 0.2f;

    public override Type ShakerType { get { return typeof(CameraHorisontalShaker); } }
}
