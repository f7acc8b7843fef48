using FatalFight.Arena;
using UnityEngine;

/// <summary>
/// One arena in the arena picker: a toggle with the arena's name and icon. ArenaStartDialog fills
/// it and reads the arena back when the toggle turns on.
/// </summary>
public class ArenaButton : MonoBehaviour
{
    public UILabel NameLabel;
    public UISprite IconSprite;
    public UIToggle Toggle;

    [System.NonSerialized]
    public EventCollectionProfile.Arena Arena;
}
