/*
 * Shows the end-of-arena results: a random closing line, the counted-up score and one row per
 * arena statistic, with an arrow on each row that beats the saved best. Start fills the labels and
 * launches InitStats. InitStats builds the rows from the current run, or from saved progress when
 * there is no survival run. It then saves, for each stat, the larger of the new and saved values,
 * and reveals the rows one at a time. DoneClick shares _finishScore with it: a click during the
 * reveal skips the remaining waits and count-ups, and a click after that closes the dialog.
 */
using System;
using System.Collections;
using System.Linq;
using FatalFight;
using FatalFight.GUI;
using JetBrains.Annotations;
using UnityEngine;
using System.Collections.Generic;
using ZentaRia.Utility;
using UniversalLib;

public class ArenaResultsDialog : MonoBehaviour
{
    public LabelIncreasingNumbers ScoreLabel;

    public UILabel DoneLabel;
    public UIGrid StatsGrid;
    public UnityEngine.GameObject StatsPrefab;
    public GameObject RewardPopupPrefab;

    public float StatAppearInterval = 0.333f;
    
    /// <summary>
    /// False while rows are being revealed; set by the first Done click or by InitStats when it
    /// ends, after which Done closes the dialog.
    /// </summary>
    private bool _finishScore;

    private void Start()
    {
        Analytics.LogScreen("Arena results");
        var ks = Localization.dictionary.Keys.Where(k => k.StartsWith("arena_done_text_")).ToList();
        // Random.Range with ints excludes the upper bound, so any index from 0 to Count-1 can be
        // picked; at least one key with this prefix must exist.
        DoneLabel.text = Localization.Get(ks[UnityEngine.Random.Range(0, ks.Count)]);

        // Without a Scoring instance there is no current run, so the target is 0 and the all-time
        // leaderboard score is shown instantly once its callback arrives.
        ScoreLabel.TargetNumber = Scoring.Instance == null ? 0: (int) Scoring.Instance.Score;
        if (Scoring.Instance == null)
            Leaderboard.Instance.GetAllTimeScore(score => ScoreLabel.SetInstant((int) score));
        
        StartCoroutine(InitStats());
    }

    private IEnumerator InitStats()
    {
        var stats = SurvivalController.Instance == null ? InGameData.Instance.Progress.PlayerProgress.ArenaStatistics : SurvivalController.Instance.GetCurrentArenaStatistics();
        // Rows are created while saved progress still holds the previous bests, which
        // CreateStatsInfo compares against, so the merge below must stay after these calls.
        CreateStatsInfo("arena_stats_combos_used", ArenaStats.CombosUsed, stats);
        CreateStatsInfo("arena_stats_critical_kills", ArenaStats.CriticalKills, stats);
        CreateStatsInfo("arena_stats_kills", ArenaStats.Kills, stats);
        CreateStatsInfo("arena_stats_max_multiplier", ArenaStats.Multipliers, stats);
        CreateStatsInfo("arena_stats_props_destroyed", ArenaStats.PropsDestroyed, stats);
        CreateStatsInfo("arena_stats_skills_used", ArenaStats.SkillsUsed, stats);
        CreateStatsInfo("arena_stats_subboss_kills", ArenaStats.SubBossKills, stats);
        CreateStatsInfo("arena_stats_time", ArenaStats.Time, stats);
        CreateStatsInfo("arena_stats_weapon_kills", ArenaStats.WeaponKills, stats);
        
        NGUITools.SetActive(StatsPrefab, false);
        
        StatsGrid.repositionNow = true;
        StatsGrid.Reposition();

        var oldStats = InGameData.Instance.Progress.PlayerProgress.ArenaStatistics;
        // The saved list is rebuilt from the current stats, keeping the larger value per key:
        // saved Kills 10 and new 7 stores 10. Keys found only in the old list are not carried
        // over.
        InGameData.Instance.Progress.PlayerProgress.ArenaStatistics = 
            stats.Select(kv =>
            {
                if (oldStats.Exists(s => s.Key == kv.Key))
                {
                    var old = oldStats.Find(s => s.Key == kv.Key).Value;
                    return new KeyValuePair<ArenaStats, int>(kv.Key, kv.Value > old ? kv.Value : old);
                }
                return kv;
            }).ToList();
        InGameData.Instance.SaveProgress();
        
        var rewardItems = GetChildList(StatsGrid.gameObject).Where(obj => obj != StatsPrefab).Select(obj => obj.GetComponent<ArenaRewardsStatsItem>()).ToList();

        foreach (var rewardItem in rewardItems)
        {
            NGUITools.SetActive(rewardItem.ValueLabel.gameObject, false);
            NGUITools.SetActive(rewardItem.UpSprite.gameObject, false);
            NGUITools.SetActive(rewardItem.NameLabel.gameObject, false);
        }
        
        foreach (var rewardItem in rewardItems)
        {
            NGUITools.SetActive(rewardItem.ValueLabel.gameObject, true);
            NGUITools.SetActive(rewardItem.NameLabel.gameObject, true);
            NGUITools.SetActive(rewardItem.UpSprite.gameObject, true);

            if (!_finishScore)
            {
                yield return new WaitForSeconds(StatAppearInterval);
            }
        }

        // Done was clicked before the reveal ended: a zero count-up time makes each label jump to
        // its target on its next Update.
        if (_finishScore)
        {
            ScoreLabel.IncreaseTime = 0;
            foreach (var rewardItem in rewardItems)
            {
                rewardItem.ValueLabel.IncreaseTime = 0;
            }
        }

        _finishScore = true;
    }

    private List<GameObject> GetChildList(GameObject parent)
    {
        var ret = new List<GameObject>();
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            var go = parent.transform.GetChild(i);
            ret.Add(go.gameObject);
        }
        return ret;
    }
    
    private void CreateStatsInfo(string nameKey, ArenaStats stat, List<KeyValuePair<ArenaStats, int>> newStats)
    {
        var stats = InGameData.Instance.Progress.PlayerProgress.ArenaStatistics;
        int value = stats.Find(kv => kv.Key == stat).Value;
        int newValue = newStats.Find(kv => kv.Key == stat).Value;
        
        var newItem = NGUITools.AddChild(StatsGrid.gameObject, StatsPrefab);
        var rewardItem = newItem.GetComponent<ArenaRewardsStatsItem>();

        rewardItem.NameLabel.text = Localization.Get(nameKey);
        rewardItem.ValueLabel.TargetNumber = newValue;
        rewardItem.ValueLabel.IsTime = (stat == ArenaStats.Time);
        NGUITools.SetActive(rewardItem.UpSprite.gameObject, true);
        // The arrow shows for a first non-zero value or an improvement: saved 12 and new 15 shows
        // it, but new 12 doesn't. When stats come from saved progress itself, both lists match and
        // no arrow shows.
        rewardItem.UpSprite.enabled = (newValue != 0 && !stats.Exists(kv => kv.Key == stat)) || newValue > value;
    }

    [UsedImplicitly]
    public void DoneClick()
    {
        if (!_finishScore)
        {
            _finishScore = true;
            return;
        }

        UIButton.current.isEnabled = false;
        // With a Global instance, the dialog hands over to the reward popup under the combat GUI
        // root and destroys itself; otherwise the main menu hides it.
        if (Global.Instance != null)
        {
            NGUITools.AddChild(CombatSceneGuiMap.Instance.NearRoot.gameObject, RewardPopupPrefab);
            NGUITools.Destroy(gameObject);
        }
        else MainMenuController.Instance.HideDialog();
    }
}
