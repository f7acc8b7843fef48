using UnityEngine;

/// <summary>
/// One modifier row of the arena picker: its description and icon, filled by ArenaStartDialog.
/// </summary>
public class ArenaCondition : MonoBehaviour
{
    public UILabel DescriptionLabel;
    public UISprite IconSprite;
}
