using UnityEngine;

/// <summary>
/// How the character comes back after a death (phoenix or zombie): the buff it gets after the
/// revive, the score multiplier given when the revive adds no score, and how long the
/// resurrection offer waits for the player.
/// </summary>
public class ResurrectionProfile : ScriptableObject
{
    public BuffProfile AfterResurrectionBuff;
    public int ScoreMultiplier = 2;
    public float Timer = 10f;
}
