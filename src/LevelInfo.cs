/*
 * ScriptableObject asset describing one level: its name, enemy count, game mode, unlocked skills
 * and the score thresholds for one to three stars.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LevelInfo : ScriptableObject
{
	public string LevelName;
	public int EnemiesCount;
	public GameModeProfileBase GameMode;
	public List<string> OpenedSkills;
	public int LevelIndex;
	public int BronzeStarScore;
	public int SilverStarScore;
	public int GoldStarScore;
	public bool IsTutorial = false;
	
	public bool IsSurvival { get { return LevelName.ToUpper().Contains("SURVIVAL"); } }

	public static string LevelInfoFolderPath
	{
		get
		{
			return "DesignData/";
		}
	}

	public int GetStarsCount(int score)
	{
		// With thresholds of 100, 200 and 300, a score of 250 earns 2 stars. A score of 0 earns
		// none, even when BronzeStarScore is 0.
		if(score == 0 || score < BronzeStarScore)
		{
			return 0;
		}
		else if(score < SilverStarScore)
		{
			return 1;
		}
		else if(score < GoldStarScore)
		{
			return 2;
		}
		else
		{
			return 3;
		}
	}
}
