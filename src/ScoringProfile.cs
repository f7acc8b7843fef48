using UnityEngine;

/// <summary>
/// Points a hit is worth before the multiplier, and the flawless hits that raise the multiplier
/// by one (Resources "DesignData/Scoring/ScoringProfile"). Comment is the text shown beside the
/// multiplier.
/// </summary>
public class ScoringProfile : ScriptableObject
{
    public int FlawlessHitsToNextLevel = 5;
    public int FlawlessWeaponScoreCount;
    public int FlawlessUnarmedScoreCount;
    public int NormalWeaponScoreCount;
    public int NormalUnarmedScoreCount;
    public string Comment = string.Empty;
}
