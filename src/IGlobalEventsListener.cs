/// <summary>
/// Listener for game-wide events: a new game, a level restart and game over.
/// </summary>
public interface IGlobalEventsListener {
    void OnNewGame();
    void OnLevelRestart();
    void OnGameOver();
}
