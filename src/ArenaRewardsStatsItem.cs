/*
 * References for one result row: stat name, counting value and improvement arrow.
 */
using UnityEngine;

public class ArenaRewardsStatsItem : MonoBehaviour
{
    public UILabel NameLabel;
    public LabelIncreasingNumbers ValueLabel;
    public UISprite UpSprite;
}
