/*
 * Shared sub-boss tuning: time quanta, pull capacity, a reverse-hit chance and a delay.
 */
using UnityEngine; 
 
public class SubBossCommonProfile : ScriptableObject 
{ 
    public float FlipTimeQuantum = 0.1f; 
    public float ActionTimeQuantum = 0.5f; 
    public float QuantumPullCapacity = 1f; 
    public float ReverseHitChance = 0.5f; 
    public float DelayTime = 0.3f; 
}
