/*
 * Combo asset: an ordered list of left and right hits, a time value, and the buff profile tied to
 * the combo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ComboProfile : ScriptableObject
{
    [Serializable]
    public class ComboAction
    {
        public enum ActionType
        {
            LeftHit,
            RightHit
        }

        public ActionType Action;
    }

    public float Time;
    public BuffProfile Buff;

    /// <summary>
    /// A fresh Guid is generated whenever an instance is constructed.
    /// </summary>
    public Guid Id = Guid.NewGuid();

    public List<ComboAction> ComboActions = new List<ComboAction>();
}
