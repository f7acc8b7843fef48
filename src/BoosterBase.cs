/*
 * Typed booster base: Init stores the profile and takes Level from its PrevUsageLevel, which
 * subclasses turn into array index Level - 1.
 */
using UnityEngine;

public class BoosterBase<T> : AbstractBooster  where T : AbstractBoosterProfile
{
    public T Profile { get; private set; }
    public override AbstractBoosterProfile AbstractProfile { get { return Profile; } }

    public int Level { get; private set; }

    public virtual void Init(T profile)
    {
        Profile = profile;
        Level = Profile.PrevUsageLevel;
    }
}
