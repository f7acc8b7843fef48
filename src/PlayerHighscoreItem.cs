/*
 * References for one leaderboard row and its highlight.
 */
using UnityEngine;

public class PlayerHighscoreItem : MonoBehaviour
{
    public UILabel ScoreLabel;
    public UILabel PlaceLabel;
    public UILabel NameLabel;
    public UITexture PlayerIcon;
    public GameObject Highlight;
}
