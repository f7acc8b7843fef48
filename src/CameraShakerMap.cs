/*
 * Asset mapping combat events to camera shakes. Each ShakeInfo pairs one ShakeEvent with the list
 * of shake profiles for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraShakerMap : ScriptableObject
{
    public enum ShakeEvent
    {
        CharacterHurt,
        EarthQuake,
        CharacterDeath,
        PropsFall,
        LesserDeflectionDestroy
    }

    /// <summary>
    /// Entries are not keyed by event, so nothing here prevents duplicate or missing events.
    /// </summary>
    public List<ShakeInfo> ShakeInfos = new List<ShakeInfo>();

    [Serializable]
    public class ShakeInfo
    {
        public ShakeEvent ShakeType;
        public List<CameraShakerBaseProfile> Shakers = new List<CameraShakerBaseProfile>();
    }
}
