/*
 * Marks a hand or spine point for weapons, with a default flag and a list of weapon profiles.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponAttachPoint : MonoBehaviour
{
    public enum PointTypeEnum
    {
        Hand,
        Spine
    }

    public PointTypeEnum PointType;
    public bool Default;

    public List<WeaponProfile> WeaponTypes = new List<WeaponProfile>();
}
