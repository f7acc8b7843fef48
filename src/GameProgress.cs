/*
 * Holds the player's saved progress and the level lookup tables built from design data, and loads,
 * migrates, rewards and saves that state. LoadProgress tries the JSON key, then the legacy XML
 * key, then an empty profile, then grants default items, pending level rewards and purchased
 * skills. Index lookups work only after InitLevelIdxNameMatching, and most members expect
 * PlayerProgress to be set. PlayerProgressUtils sums stars over played levels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fabric.Crashlytics;
using UniversalLib;
using UniversalLib.Messages;
using UnityEngine;

// It does not need to be MonoBehaviour
public class GameProgress
{
	/// <summary>
	/// Null until LoadProgress, CreateEmptyProgress or SetProgress with a player id assigns it.
	/// </summary>
	public PlayerProgress PlayerProgress;
	private object _constructorFixer;

	private const string ICloudKey = "FatalFightGameProgressData";

	private const string LegacyKey = "GameProgress";
	private const string NewKey    = "GameProgressJson";	// After release CloudSerializer, do not change this again, because it make loss the data of all players who will update after that	

	/// <summary>
	/// Index 0 is never stored, so a lookup result of 0 means the name is unknown.
	/// </summary>
	private readonly Dictionary<string, int> _levelNameIdxMap = new Dictionary<string, int>();
	private readonly Dictionary<int, string> _levelIdxNameMap = new Dictionary<int, string>();
	/// <summary>
	/// Bronze, silver and gold thresholds in that order, keyed by level index.
	/// </summary>
	private readonly Dictionary<int, List<int>> _levelStarsMap = new Dictionary<int, List<int>>();

    public GameProgress()
	{
        _constructorFixer = new object[]
        {
            new Price(),
            new Price(0, 0),
            new Price(0, default(ConsumableType)),
            new Product(),
            new Product(0, 0),
            new Product(default(ConsumableType), 0),
		};
	}
	
	/// <summary>
	/// Highest LevelIndex among level infos whose name has a progress entry, or 0 when none has;
	/// played indices 1, 2 and 5 give 5. The assets are reloaded on every read.
	/// </summary>
	public int LastLevelId
	{
		get
		{
			return Resources.LoadAll<LevelInfo>("DesignData/LevelInfos/")
				.Where(li => PlayerProgress.Progress.ContainsKey(li.LevelName))
				.Select(li => li.LevelIndex)
				.DefaultIfEmpty(0)
				.Max();
		}
	}
	
	public string ProgressDataFile
	{
		get
		{
			return Path.Combine(Application.persistentDataPath, "SavedGame.dat");
		}
	}
	
	/// <summary>
	/// Rebuilds the lookups from the level info assets, skipping index 0.
	/// </summary>
	public void InitLevelIdxNameMatching()
	{
		_levelNameIdxMap.Clear();
		
		_levelIdxNameMap.Clear();
		
		LevelInfo[] levelInfos = Resources.LoadAll<LevelInfo>("DesignData/LevelInfos/");
		
		foreach (LevelInfo li in levelInfos.Where(x => x.LevelIndex != 0))
		{
			_levelNameIdxMap[li.name] = li.LevelIndex;
			
			_levelIdxNameMap[li.LevelIndex] = li.name;
			
			_levelStarsMap[li.LevelIndex] = new List<int>()
			{
				li.BronzeStarScore,
				li.SilverStarScore,
				li.GoldStarScore
			};
		}
	}
	
	public string GetLevelNameByIdx(int idx)
	{
		return _levelIdxNameMap.Get(idx, string.Empty);
	}
	
	public int GetLevelIdxByName(string name)
	{
		return _levelNameIdxMap.Get(name, 0);
	}
	
	/// <summary>
	/// Any exception is logged and swallowed, so later steps are skipped and PlayerProgress keeps
	/// whatever state it reached.
	/// </summary>
	public void LoadProgress()
	{
		try
		{
			PlayerProgress = LoadDataNew();

			if (PlayerProgress == null)
			{
				PlayerProgress = LoadDataLegacy();
			}
			
			if (PlayerProgress == null)
			{
				CreateEmptyProgress();
			}
			
			PlayerProgress.TryEncryptConsumables();
			
			// The starter helmet is ensured even on loaded saves, and Steam builds also get
			// Body_17.
			if (!PlayerProgress.CustomizeationShopItems.PurchasedItems.Contains(IngameCurrencyPurchase.Helmet_1))
			{
				PlayerProgress.CustomizeationShopItems.PurchasedItems.Add(IngameCurrencyPurchase.Helmet_1);
			}

			if (BuildSettings.AppVersionProfile.IsSteam
				&& !PlayerProgress.CustomizeationShopItems.PurchasedItems.Contains(IngameCurrencyPurchase.Body_17))
			{
				PlayerProgress.CustomizeationShopItems.PurchasedItems.Add(IngameCurrencyPurchase.Body_17);
			}
			
			GiveRewardsForCompleteLevels();

			AddSkillsFromPurchases();
		}
		catch (Exception e)
		{
			Debug.LogError ("Exception in GameProgress.LoadProgress(): " + e);
		}
	}

	/// <summary>
	/// Strips "Skill" and underscores and lowercases both sides to match purchases to skill assets;
	/// Skill_Fire_Ball becomes fireball and matches an asset named Fire_Ball. Unmatched or already
	/// opened skills are skipped.
	/// </summary>
	private void AddSkillsFromPurchases()
	{
		List<string> levelSkillNames = Resources.LoadAll<SkillProfile>("DesignData/Skills").Select(s => s.name).ToList();

		foreach (IngameCurrencyPurchase purchase in PlayerProgress.CustomizeationShopItems.PurchasedItems)
		{
			if (purchase.ToString().Contains("Skill"))
			{
				string skillName = purchase.ToString().Replace("Skill", string.Empty).Replace("_", string.Empty).ToLower();
				string targetName = levelSkillNames.FirstOrDefault(s => s.Replace("_", string.Empty).ToLower() == skillName);
				if (targetName != null && !PlayerProgress.OpenedSkills.Contains(targetName))
				{
					PlayerProgress.OpenedSkills.Add(targetName);
				}
			}
		}
	}

	/// <summary>
	/// Grants missing first-time rewards, and mastery rewards once the score reaches the gold star
	/// score. A level asset that fails to load or lacks a reward list ends the whole pass, leaving
	/// later levels for the next load.
	/// </summary>
	private void GiveRewardsForCompleteLevels()
	{
		foreach (LevelProgressData data in PlayerProgress.Progress.Values)
		{
			if (data.FirstTimeRewardGiven && data.MasteryRewardGiven)
			{
				continue;
			}
			
			// Unity appends "(Clone)" to instantiated objects, so it is stripped before the asset
			// path is built.
			string levelName = data.LevelName.Replace("(Clone)", string.Empty);
			LevelScenario level = Resources.Load<LevelScenario>("DesignData/Levels/" + levelName);
			
			if (level == null || level.FirstTimeRewards == null || level.MasteryRewards == null)
			{
				Debug.LogError(
					"Unable to load level " + levelName + ", level == null: " + level +
					", level.FirstTimeRewards == null: " + (level == null || level.FirstTimeRewards == null) +
					", level.MasteryRewards == null: " + (level == null || level.MasteryRewards == null));
				return;
			}
			
			if (!data.FirstTimeRewardGiven)
			{
				DropController.AddConsumables(level.FirstTimeRewards.ToList());
				// Mastery is checked on its own, so it can also be granted on a later load once the
				// score reaches gold.
				data.FirstTimeRewardGiven = true;
			}
			
			if (!data.MasteryRewardGiven && data.Score >= level.GoldStarScore)
			{
				DropController.AddConsumables(level.MasteryRewards.ToList());
				data.MasteryRewardGiven = true;
			}
		}
	}

	/// <summary>
	/// Returns false with no progress or on an exception. The social player's data is saved first,
	/// then consumables are decrypted and OnSerializing runs before the write.
	/// </summary>
	public bool SaveProgress ()
	{
		try
		{
			if (PlayerProgress == null)
			{
				return false;
			}

			IPlayerProfile currentPlayer = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
			if (currentPlayer != null)
            { 
				currentPlayer.SaveData();
			}

			PlayerProgress.TryDecryptConsumables();
			
			PlayerProgress.OnSerializing();
			
			EncryptedPlayerPrefs.SetObject(NewKey, PlayerProgress);
			
			// NOTE: The above line needs to execute before we delete the legacy data so that the new data does not get deleted.
			EncryptedPlayerPrefs.DeleteKey(LegacyKey);

			return true;
		}
		catch (Exception e)
		{
			Debug.LogError("Exception in GameProgress.SaveProgress(): " + e);
			
			return false;
		}
	}

	/// <summary>
	/// Null on a missing key or a read failure makes LoadProgress fall back to the legacy save.
	/// </summary>
	private PlayerProgress LoadDataNew ()
	{
		try
		{
			if (!EncryptedPlayerPrefs.HasKey(NewKey))
			{
				return null;
			}
			
			PlayerProgress p = EncryptedPlayerPrefs.GetObject<PlayerProgress>(NewKey);
			
			p.OnDeserialized();
			
			return p;
		}
		catch (Exception e)
		{
			Debug.LogError("Exception in GameProgress.LoadDataNew(): " + e);
			
			return null;
		}
	}

	// legacy XML save
	private PlayerProgress LoadDataLegacy()
	{
		try
		{
			if (!EncryptedPlayerPrefs.HasKey(LegacyKey))
			{
				return null;
			}
			
			string text = EncryptedPlayerPrefs.GetObject<string>(LegacyKey);
			
			return PlayerProgress.DeserializeXml(text);
		}
		catch (Exception e)
		{
			Debug.LogError("Exception in GameProgress.LoadDataLegacy(): " + e);
			
			return null;
		}
	}
	
	/// <summary>
	/// Creates a profile only when none is loaded; an existing one is kept whatever id is passed.
	/// </summary>
	private void CheckOrCreatePlayer(string playerId)
	{
		if (PlayerProgress == null)
		{
			PlayerProgress = new PlayerProgress(playerId);
		}
	}
	
	public void SetProgress(string playerId, string levelName, int score, bool isDownloadedProgress = false)
	{
		CheckOrCreatePlayer(playerId);
		
		SetProgress(levelName, score, isDownloadedProgress);
	}

	/// <summary>
	/// New profile with the starter helmet owned and equipped, five lives and an empty level
	/// dictionary.
	/// </summary>
	public void CreateEmptyProgress()
	{
		PlayerProgress = new PlayerProgress();
		
		PlayerProgress.TryEncryptConsumables ();
		PlayerProgress.OnDeserialized();
		
		PlayerProgress.CustomizeationShopItems.PurchasedItems.Add(IngameCurrencyPurchase.Helmet_1);
		
		PlayerProgress.CustomizeationShopItems.EquipedItems[ItemType.Body_Acessories] = IngameCurrencyPurchase.Helmet_1;
		
		PlayerProgress.LivesCount = 5;
		
		PlayerProgress.Progress = new Dictionary<string, LevelProgressData>();
	}
	
	public bool HasDisabledAds
	{
		get
		{
			if (PlayerProgress == null)
			{
				return false;
			}
			
			return PlayerProgress.RestoredProducts.Any(x => x == ProductType.Tutorial_NoAd);
		}
	}

	/// <summary>
	/// Reports false with no profile, uninitialized billing or a failed store restore. Each product
	/// sets updated only if it changes something: with one external slot, Additional_Skill_1 leaves
	/// it false while Additional_Skill_2 raises slots to 2 and sets it. Saving happens only when
	/// updated.
	/// </summary>
	public void RestoreProducts(Action<bool> result)
	{
		PlayerProgress player = PlayerProgress;
		if (player == null || BillingController.Instance == null || !BillingController.Instance.IsInitialized)
        {
            result.SafeInvoke(false);
			return;
		}

		SkillProfile[] skills = Resources.LoadAll<SkillProfile>("DesignData/Skills");

		BillingController.Instance.TryInitPlatformBillingController(inited =>
		{
			if (!inited)
			{
				return;
			}

			BillingController.Instance.RestoreProducts(res =>
			{
				if (!res)
				{
					result.SafeInvoke(false);
					return;
				}

                if (BillingController.Instance.RestoredProducts == null || !BillingController.Instance.RestoredProducts.Any())
                {
                    result.SafeInvoke(true);
                    return;
                }
				
				bool updated = false;
								
				foreach (ProductType productType in BillingController.Instance.RestoredProducts)
				{					
					switch (productType)
					{
						case ProductType.Infinite_Lives:						
							updated |= !player.InfinityLives;
							player.InfinityLives = true;
							break;
						case ProductType.Additional_Skill_1:
							updated |= player.ExternalSkillSlots < 1;
							player.ExternalSkillSlots = Mathf.Max(player.ExternalSkillSlots, 1);
							break;
						case ProductType.Additional_Skill_2:
							updated |= player.ExternalSkillSlots < 2;
							player.ExternalSkillSlots = Mathf.Max(player.ExternalSkillSlots, 2);
							break;
						// Other products are recorded and may unlock the skill sold under that
						// product.
						default:
							updated |= !player.RestoredProducts.Contains(productType);
							updated |= RestoreSkill(skills, productType);
							player.RestoredProducts.Add(productType);						
							break;
					}
				}
				
				if (updated)
				{
                    result.SafeInvoke(SaveProgress());
				}
				else
				{
                    result.SafeInvoke(true);
                }
			});
		});
	}
	
	/// <summary>
	/// Unlocks the first skill whose purchase maps to the product; false when the data, the mapping
	/// or the skill is missing.
	/// </summary>
	public static bool RestoreSkill(IEnumerable<SkillProfile> skills, ProductType productType)
	{
		if (skills == null || InGameData.Instance == null || InGameData.Instance.Progress == null)
		{
			return false;
		}
		
		SkillProfile profile = skills.FirstOrDefault(s => 
			IngamePurchaseToProductTypeMap.Map.ContainsKey(s.Purchase) && IngamePurchaseToProductTypeMap.Map[s.Purchase] == productType);
		if (profile == null)
		{
			return false;
		}

		return InGameData.Instance.UnlockSkill(profile.name);
	}
	
	/// <summary>
	/// Replaces any entry with the same name, so the passed score and reward flags win.
	/// </summary>
	public void AddProgress(LevelProgressData levelProgressData)
	{
		if (PlayerProgress.Progress.ContainsKey(levelProgressData.LevelName))
		{
			PlayerProgress.Progress[levelProgressData.LevelName] = levelProgressData;
		}
		else
		{
			PlayerProgress.Progress.Add(levelProgressData.LevelName, levelProgressData);
		}
	}

	/// <summary>
	/// Sets the progress (score) for a level.
	/// </summary>
	/// <param name="levelName">The name of the level.</param>
	/// <param name="score">Score.</param>
	public void SetProgress(string levelName, int score, bool isDownloadedProgress = false)
	{
		if (PlayerProgress.Progress.ContainsKey(levelName))
		{
			LevelProgressData data = PlayerProgress.Progress[levelName];

			if (data.Score < score)
			{
				data.Score = score;
			}
			
			return;
		}
		
		LevelProgressData progress = new LevelProgressData(levelName, score, false, false);
		
		PlayerProgress.Progress[progress.LevelName] = progress;
	}
	
	public void ClearProgress()
	{
		PlayerProgress.Progress.Clear();
	}

	public void ResetProgress(string levelName)
	{
		PlayerProgress.Progress.Remove(levelName);
	}
	
	public bool TryGetProgress(int levelIndex, out int score)
	{
		return GetProgress(GetLevelNameByIdx(levelIndex), out score);
	}
	
	/// <summary>
	/// Returns false with score 0 for a missing level; TryGetProgress turns an unknown index into
	/// an empty name that ends here.
	/// </summary>
	public bool GetProgress(string levelName, out int score)
	{
		if(!PlayerProgress.Progress.ContainsKey(levelName))
		{			
			score = 0;
			return false;
		}
		
		LevelProgressData data = PlayerProgress.Progress[levelName];
		
		score = data.Score;
		
		return true;
	}
	
	public bool UnlockSkill(string skillName, bool isSynchronized = false)
	{
		if (PlayerProgress.OpenedSkills.Contains(skillName))
		{
			return false;
		}
		
		PlayerProgress.OpenedSkills.Add(skillName);
		
		return true;
	}
	
	public void ClearSkills()
	{
		PlayerProgress.OpenedSkills.Clear();
	}
	
	/// <summary>
	/// Prefers the running game's current level; otherwise, with progress loaded, returns the level
	/// after the highest played index (played 1 to 3 gives 4), or index 1 if nothing is played. An
	/// index with no level yields an empty string.
	/// </summary>
	public static string GetLastOpenedLevelName()
	{
		string lastOpenedLevelName = "unknown";

		if (Global.Instance != null)
		{
			lastOpenedLevelName = Global.Instance.CurrentLevel.name;
		}
		else if (InGameData.Instance.ProgressLoaded)
		{
			Dictionary<string, LevelProgressData> progress = InGameData.Instance.Progress.PlayerProgress.Progress;
			GameProgress globalProgress = InGameData.Instance.Progress;
			if (progress.Count > 0)
			{
				
				int maxIdx = progress.Values.Max(lpd => globalProgress.GetLevelIdxByName(lpd.LevelName));
				lastOpenedLevelName = globalProgress.GetLevelNameByIdx(maxIdx + 1);
			}
			else
			{
				lastOpenedLevelName = globalProgress.GetLevelNameByIdx(1);
			}
		}

		return lastOpenedLevelName;
	}
}

public static class PlayerProgressUtils 
{
	/// <summary>
	/// Filled on the first StarsCount read and reused afterwards.
	/// </summary>
	private static LevelInfo[] _levelInfos;
	
	/// <summary>
	/// Sums the stars each played level's stored score earns through GetStarsCount.
	/// </summary>
	public static int StarsCount
	{
		get
		{
			Dictionary<string, LevelProgressData> progress = InGameData.Instance.Progress.PlayerProgress.Progress;
			
			if (_levelInfos == null)
			{
				_levelInfos = Resources.LoadAll<LevelInfo>("DesignData/LevelInfos");
			}
				
			return _levelInfos.Where(i => progress.ContainsKey(i.LevelName))
				.Sum(i => i.GetStarsCount(progress[i.LevelName].Score));
		}
	}
	
}
