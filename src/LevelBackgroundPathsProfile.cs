/*
 * Asset listing background names with their paths, plus a burn noise texture and a switch duration
 * of 1 by default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelBackgroundPathsProfile : ScriptableObject
{
	[Serializable]
	public class BackgroundNamePath
	{
		public string Name;

		public string Path;
	}

	public List<BackgroundNamePath> BackgroundProfilePaths = new List<BackgroundNamePath>();

	public Texture BurnNoise;

	public float SwitchDuration = 1f;
}
