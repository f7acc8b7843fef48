/*
 * Builds, for one exchange profile, tables that map a base hit, block or hurt animation to
 * candidate weapon-specific animations. GetAnimationExchange rewrites a main state and sub-state
 * pair using these tables. Idle, walk and step-back take fixed animations from the profile, while
 * hit, cover and hurt pick a random candidate. On success, the main state becomes the weapon's own
 * state index. Weapon caches one instance per profile in its static maps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WeaponAnimationExchanger
{
    public class ExchangeData
    {
        public List<int> AnimationStates = new List<int>();
    }

    /// <summary>
    /// Main state indices this class recognises; any other main state makes GetAnimationExchange
    /// return false.
    /// </summary>
    private const int MainStateIdle = 0;
    private const int MainStateHit = 1;
    private const int MainStateCover = 3;
    private const int MainStateWalk = 6;
    private const int MainStateHurt = 7;
    private const int MainStateStepBack = 8;

    public bool IgnoreBaseAnimations;
    public Dictionary<int, ExchangeData> BlockTypeExchanger = new Dictionary<int, ExchangeData>();
    public Dictionary<int, ExchangeData> HitTypeExchanger = new Dictionary<int, ExchangeData>();
    public Dictionary<int, ExchangeData> HurtTypeExchanger = new Dictionary<int, ExchangeData>();

    public readonly WeaponAnimationExchangeProfile Profile;
    public int MainState { get { return Profile.WeaponMainStateIndex; } }
    public int AnimationTypeAdd { get { return Profile.AnimationTypeAdd; } }

    /// <summary>
    /// A null profile leaves Profile null and all tables empty. Entries sharing a BaseState are
    /// collected into one list, so two hit entries for the same base state give two random
    /// candidates.
    /// </summary>
    public WeaponAnimationExchanger(WeaponAnimationExchangeProfile weaponAnimationExchangeProfile)
    {
        if (weaponAnimationExchangeProfile == null)
        {
            return;
        }
        IgnoreBaseAnimations = weaponAnimationExchangeProfile.IgnoreBaseAnimations;
        Profile = weaponAnimationExchangeProfile;
        foreach (var blockExchanger in Profile.BlockAnimationList)
        {
            var baseState = (int) blockExchanger.BaseState;
            if (!BlockTypeExchanger.ContainsKey(baseState))
            {
                BlockTypeExchanger.Add(baseState, new ExchangeData());
            }
            var data = BlockTypeExchanger[baseState];
            data.AnimationStates.Add(blockExchanger.ExchangeType);
        }
        foreach (var hurtExchanger in Profile.HurtAnimationList)
        {
            var baseState = (int)hurtExchanger.BaseState;
            if (!HurtTypeExchanger.ContainsKey(baseState))
            {
                HurtTypeExchanger.Add(baseState, new ExchangeData());
            }
            var data = HurtTypeExchanger[baseState];
            data.AnimationStates.Add(hurtExchanger.ExchangeType);
        }
        foreach (var hitExchanger in Profile.HitAnimationList)
        {
            var baseState = (int)hitExchanger.BaseState;
            if (!HitTypeExchanger.ContainsKey(baseState))
            {
                HitTypeExchanger.Add(baseState, new ExchangeData());
            }
            var data = HitTypeExchanger[baseState];
            data.AnimationStates.Add((int)hitExchanger.ExchangeType);
        }
    }

    /// <summary>
    /// With no special idles configured, a plain idle with no FX event is returned.
    /// </summary>
    public WeaponAnimationExchangeProfile.SpecialIdle GetRandomSpecialIdle()
    {
        if (Profile.SpecialIdles.Count == 0)
        {
            var idle = new WeaponAnimationExchangeProfile.SpecialIdle { Type = Unit.IdleType.idle, Event = FxEventMapProfile.FxEvent.None };
            return idle;
        }
        return Profile.SpecialIdles[UnityEngine.Random.Range(0, Profile.SpecialIdles.Count)];
    }

    /// <summary>
    /// With IgnoreBaseAnimations set, every recognised state except hit returns true and leaves
    /// both values unchanged. For example, mainState 1 with subState 2 and HitTypeExchanger[2] =
    /// [5, 9] sets subState to 5 or 9 and mainState to WeaponMainStateIndex. An unmapped hit, cover
    /// or hurt sub-state returns false and leaves both values unchanged.
    /// </summary>
    public bool GetAnimationExchange(ref int mainState, ref int subState)
    {
        // Get exchange to current index
        ExchangeData data = null;
        switch (mainState)
        {
            case MainStateIdle:
                if (IgnoreBaseAnimations)
                {
                    return true;
                }
                subState = Profile.IdleAnimation;
                break;
            case MainStateWalk:
                if (IgnoreBaseAnimations)
                {
                    return true;
                }
                subState = Profile.WalkAnimation;
                break;
            case MainStateStepBack:
                if (IgnoreBaseAnimations)
                {
                    return true;
                }
                subState = Profile.StepBackAnimation;
                break;
            case MainStateHit:
                if (!HitTypeExchanger.ContainsKey(subState))
                {
                    return false;
                }
                data = HitTypeExchanger[subState];
                var hitExchangedStates = data.AnimationStates;
                if (!GetRandomValueFromList(hitExchangedStates, ref subState))
                {
                    return false;
                }
                break;
            case MainStateCover:
                if (IgnoreBaseAnimations)
                {
                    return true;
                }
                if (!BlockTypeExchanger.ContainsKey(subState))
                {
                    return false;
                }
                data = BlockTypeExchanger[subState];
                var blockExchangedStates = data.AnimationStates;
                if (!GetRandomValueFromList(blockExchangedStates, ref subState))
                {
                    return false;
                }
                break;
            case MainStateHurt:
                if (IgnoreBaseAnimations)
                {
                    return true;
                }
                if (!HurtTypeExchanger.ContainsKey(subState))
                {
                    return false;
                }
                data = HurtTypeExchanger[subState];
                var hurtExchangedStates = data.AnimationStates;
                if (!GetRandomValueFromList(hurtExchangedStates, ref subState))
                {
                    return false;
                }
                break;
            default:
                return false;
        }

        mainState = Profile.WeaponMainStateIndex;
        return true;
    }

    /// <summary>
    /// Leaves value unchanged and returns false for a null or empty list. The index is a draw from
    /// 0 to 999 taken modulo the count; with 3 entries, index 0 receives 334 of the 1000 draws.
    /// </summary>
    public static bool GetRandomValueFromList<T>(List<T> list, ref T value)
    {
        if (list == null || list.Count == 0)
        {
            return false;
        }
        var ind = UnityEngine.Random.Range(0, 1000);
        value = list[ind % list.Count];
        return true;
    }

}
