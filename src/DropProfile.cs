/*
 * Serializable asset wrapping one DropSettings value marked with PlatformSpecificAttribute.
 */
using System;
using UnityEngine;
using UniversalLib;

[Serializable]
public class DropProfile : ScriptableObject 
{
    [PlatformSpecificAttribute]
    public DropSettings Settings;
}
