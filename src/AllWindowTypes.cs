/*
 * Names the windows the game can open: restart game, game mode tuner and level complete.
 */
using System.Linq.Expressions;

public static class AllWindowTypes {
	public enum Window {
		RestartGame,
		GameModeTuner,
		LevelComplete,
	}
}
