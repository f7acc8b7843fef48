/*
 * Designer data for survival mode. It holds an ordered list of timed stages, each with a game
 * mode, speed factor, background, prop profile and tiers of level patterns. It also holds spare
 * backgrounds and a loop speed increase.
 */
using System; 
using System.Collections.Generic; 
using UnityEngine; 
 
[Serializable] 
public class SurvivalProfile : ScriptableObject 
{ 
    [Serializable] 
    public class Stage
	{
		public float Duration;
        public bool HideHitHints;
        public GameModeProfileBase GameMode;
        public float SpeedFactor = 1f;
		public BackgroundWrapper Background;
        public List<Tier> Tiers = new List<Tier>();
        public PropsSpawnProfile DestructibleObjectProfile;
	}

    [Serializable]
    public class Tier
    {
        public float Probability = 1f;
        public List<LevelScenario> Patterns = new List<LevelScenario>();
    }

	public float LoopSpeedIncrease = 0.1f;
    public BackgroundWrapper[] RandomBackgrounds = new BackgroundWrapper[0];
    public List<Stage> Stages = new List<Stage>();
}
