using UnityEngine;
using System.Collections.Generic;

public class LevelSequence : ScriptableObject
{
	public List<LevelScenario> Levels = new List<LevelScenario>();
}
