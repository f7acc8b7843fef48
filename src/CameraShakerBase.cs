/*
 * Shared base for the shakers. Init stores the profile cast to T, or null if the type doesn't
 * match, and must run before Start reads it.
 */
using UnityEngine;

public abstract class CameraShakerBase<T> : MonoBehaviour, ICameraShaker where T : CameraShakerBaseProfile
{
    public T Profile { get; private set; }

    public virtual void Init(CameraShakerBaseProfile profile)
    {
        Profile = profile as T;
    }

    public abstract void Stop();   
}
