/*
 * Serializable objectives of a level: its time limit, game mode and target object count.
 */
using System;

[Serializable]
public class LevelObjectives
{
	public enum GameMode
	{
		MobMode,
		BossMode,
		DefenderMode,
		ThunderstormMode,
		WeaponMode,
		TimedMode,
		Tutorial
	}
	
	public float LevelTime;
	public GameMode LevelMode;
	
	public int TargetObjectsCount;
}
