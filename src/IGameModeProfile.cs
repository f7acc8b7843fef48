/*
 * Describes a game mode and its objectives type, and creates that mode's component on a given
 * GameObject through CreateAndAttachMode.
 */
using System;
using UnityEngine;

public interface IGameModeProfile {
    Type GameModeType { get; }
    LevelObjectives.GameMode ObjectivesType { get; }
    bool IsAvaliable { get; }
    string IconName { get; }

    AbstractGameMode CreateAndAttachMode(GameObject gameObject);
}
