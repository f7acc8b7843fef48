/*
 * Per-weapon animation data: lists that swap a base hit, block or hurt state for another, special
 * idle effects, base animation indices, and hit types grouped by height. GetRandomHitAnimationType
 * draws one hit for a given height and returns it as a state and type pair.
 */
using System; 
using System.Collections.Generic; 
using UnityEngine; 
 
public class WeaponAnimationExchangeProfile : ScriptableObject 
{ 
    [Serializable] 
    public class HitAnimationExchanger 
    { 
        public Unit.HitType BaseState; 
        public Unit.HitType ExchangeType; 
    } 
 
    [Serializable] 
    public class BlockAnimationExchanger 
    { 
        public Unit.BlockType BaseState; 
        public int ExchangeType; 
    } 
 
    [Serializable] 
    public class HurtAnimationExchanger 
    { 
        public Unit.HurtType BaseState; 
        public int ExchangeType;  
    } 
 
    [Serializable] 
    public struct SpecialIdle 
    { 
        public Unit.IdleType Type; 
        public FxEventMapProfile.FxEvent Event; 
    } 
 
	public int AnimationTypeAdd = 0;
    public int IdleAnimation = 0;
    public int WalkAnimation = 0;
    public int StepBackAnimation = 0;       
    public int WeaponMainStateIndex = 100;
    public bool IgnoreBaseAnimations;

    public List<HitAnimationExchanger> HitAnimationList = new List<HitAnimationExchanger>();
    public List<BlockAnimationExchanger> BlockAnimationList = new List<BlockAnimationExchanger>();
    public List<HurtAnimationExchanger> HurtAnimationList = new List<HurtAnimationExchanger>();
    public List<SpecialIdle> SpecialIdles = new List<SpecialIdle>();

    public Unit.HitType[] TopHits = new Unit.HitType[0];
    public Unit.HitType[] MiddleHits = new Unit.HitType[0];
    public Unit.HitType[] BottomHits = new Unit.HitType[0];

    public bool GetRandomHitAnimationType(Unit.HitHeight height, ref int state, ref int type)
    {
        // Top and Middle pick their own arrays; every other height uses BottomHits.
        Unit.HitType[] hits = height == Unit.HitHeight.Top ? TopHits : height == Unit.HitHeight.Middle ? MiddleHits : BottomHits;
        // An empty array returns false and leaves state and type as the caller set them.
        if (hits.Length == 0)
            return false;
        state = WeaponMainStateIndex;
        // Random.Range with ints excludes the upper bound, so any entry can be drawn. The % 100
        // keeps the low two digits, so an entry valued 205 gives type 5.
        type = ((int)hits[UnityEngine.Random.Range(0, hits.Length)]) % 100;
        return true;
    }
}
