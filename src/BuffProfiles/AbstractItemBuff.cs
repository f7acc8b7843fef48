/*
 * Abstract Unity component for item buffs: subclasses must supply DestroyOnHurt and Init(profile),
 * and OnBuffComplete does nothing unless overridden.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace BuffProfiles
{
    public abstract class AbstractItemBuff : MonoBehaviour, IBuffStarter
    {
        public abstract bool DestroyOnHurt {
            [UsedImplicitly] get;
        }

        public virtual void OnBuffComplete ()
        {
        }

        public abstract void Init (ItemBuffProfile profile);
    }
}
