// Stand-in for the game's server: the level index of a level name, as the game matches them
// (GameProgress.InitLevelIdxNameMatching): from the LevelInfo assets in the game's Resources
// (DesignData/LevelInfos, the asset's file name and its LevelIndex); 0 for a name none of them has.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class LevelIndices
	{
		private static Dictionary<string, int> _byName;

		public static int Of(string levelName)
		{
			int index;
			return levelName != null && ByName.TryGetValue(levelName, out index) ? index : 0;
		}

		private static Dictionary<string, int> ByName
		{
			get
			{
				if (_byName != null)
				{
					return _byName;
				}
				var byName = new Dictionary<string, int>();
				string folder = Path.Combine(UnityEngine.Resources.Root, "DesignData", "LevelInfos");
				if (Directory.Exists(folder))
				{
					foreach (string file in Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories))
					{
						try
						{
							JToken index = JObject.Parse(File.ReadAllText(file))["LevelIndex"];
							if (index != null && index.Type == JTokenType.Integer && (int)index != 0)
							{
								byName[Path.GetFileNameWithoutExtension(file)] = (int)index;
							}
						}
						catch (Exception e)
						{
							Server.Log("cannot read " + file + ": " + e.Message);
						}
					}
				}
				_byName = byName;
				return byName;
			}
		}
	}
}
