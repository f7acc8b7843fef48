/*
 * Shows the rewards earned for a finished level and offers next-level or restart buttons. Awake
 * makes the panel transparent. Start chooses the button set and creates one row per reward from
 * DropController data. It then shows the panel or, in survival mode with no rows created, moves
 * straight to the next level. Rows come from first-time and mastery rewards, the gold, silver and
 * stamina totals, and earned boosters. On Steam builds some currencies are dropped or shown under
 * another name.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UniversalLib.Messages;
using System.Collections.Generic;
using UniversalLib;

public class LevelCompleteRewardDialog : MonoBehaviour
{
    public UIGrid RewardItemsGrid = null;
    public GameObject RewardItemPrefab = null;
    public UIScrollView ScrollView = null;
    public GameObject TwoButtonContainer;
    public GameObject OneButtonContainer;

    /// <summary>
    /// Becomes true only when a row is actually created, so it can stay false when Steam filtering
    /// drops every reward.
    /// </summary>
    private bool _rewardExists;

    /// <summary>
    /// Each modifier badge has a separate sprite for the Russian localization.
    /// </summary>
    private string FirstTimeModifierSprite
    {
        get { return Localization.language == "Russian" ? "Time_reward_rus" : "Time_reward"; }
    }

    private string MasteryModifierSprite
    {
        get { return Localization.language == "Russian" ? "Mastery_bonus_rus" : "Mastery_bonus"; }
    }

    private string PerfectModifierSprite
    {
        get { return Localization.language == "Russian" ? "Perfect_bonus_rus" : "Perfect_bonus"; }
    }

    private UIPanel _panel;

    private void Awake()
    {
        _panel = GetComponent<UIPanel>();
        // The panel stays invisible until Start decides whether the dialog is shown at all.
        _panel.alpha = 0;
    }

    public void Start()
    {
        InitButtons();
        InitRewards();

        // In survival mode with nothing to show, the dialog destroys itself and advances without
        // becoming visible.
        if (!_rewardExists && Global.Instance.IsSurvival)
            NextClick();
        else
            _panel.alpha = 1;
    }

    private void InitRewards()
    {
        var dropData = DropController.Instance;
        var boosters =
            AbstractBoosterProfile.LoadAllBoosterProfiles().ToDictionary(b => b.ConsumableType, b => b);

        CreateRewardItems(dropData.FirstTimeReward, FirstTimeModifierSprite, boosters);
        CreateRewardItems(dropData.MasteryReward, MasteryModifierSprite, boosters);

        if (dropData.GoldEarned != 0)
            CreateRewardItem("gold", "+" + dropData.GoldEarned, "Gold", null);

        if (dropData.SilverEarned != 0)
            CreateRewardItem("silver", "+" + dropData.SilverEarned, "Silver",
                             Scoring.Instance.IsPerfect ? PerfectModifierSprite : null);

        if (dropData.StaminaEarned != 0)
            CreateRewardItem("stamina", "+" + dropData.StaminaEarned, "Stamina", null);

        CreateRewardItems(dropData.GetEarnedBoosters(), null, boosters);

        NGUITools.SetActive(RewardItemPrefab, false);
        // With four or fewer rows, the grid is moved to x 0, pivoted at the top and scrolling is
        // turned off.
        if (RewardItemsGrid.GetChildList().Count <= 4)
        {
            var rewardItemGridLocalPos = RewardItemsGrid.transform.localPosition;
            rewardItemGridLocalPos.x = 0;
            RewardItemsGrid.transform.localPosition = rewardItemGridLocalPos;
            RewardItemsGrid.pivot = UIWidget.Pivot.Top;
            ScrollView.enabled = false;
        }
        RewardItemsGrid.Reposition();
        // Repositions immediately and also flags the grid to reposition again on its next update.
        RewardItemsGrid.repositionNow = true;
    }

    private void InitButtons()
    {
        NGUITools.SetActive(OneButtonContainer, Global.Instance.IsSurvival);
        NGUITools.SetActive(TwoButtonContainer, !Global.Instance.IsSurvival);
    }

    [UsedImplicitly]

    public void NextClick()
    {
        // Unity's Destroy takes effect at the end of the frame, so the ButtonEvent call still
        // runs.
        Destroy(gameObject);
        ButtonEvent.NextLevel();
    }

    [UsedImplicitly]
    public void RestartClick()
    {
        Destroy(gameObject);
        ButtonEvent.InstantRestart();
    }

    private void CreateRewardItems(IEnumerable<ProgressMessage.ConsumableData> consumables,
                                   string modifierIconSprite, Dictionary<ConsumableType, AbstractBoosterProfile> boosters)
    {
        foreach (var consumablem in consumables)
        {
            switch (consumablem.Type)
            {
                case ConsumableType.GoldWallet:
                    CreateRewardItem("gold", "+" + consumablem.AddedAmount, "Gold", modifierIconSprite);
                    break;
                case ConsumableType.SilverWallet:
                    CreateRewardItem("silver", "+" + consumablem.AddedAmount, "Silver", modifierIconSprite);
                    break;
                case ConsumableType.Stamina:
                    CreateRewardItem("stamina", "+" + consumablem.AddedAmount, "Stamina", modifierIconSprite);
                    break;
                case ConsumableType.ExtraStamina:
                    CreateRewardItem("extra_stamina", "+" + consumablem.AddedAmount, "Stamina", modifierIconSprite);
                    break;
                case ConsumableType.SlowTime:
                case ConsumableType.CriticalShots:
                case ConsumableType.GoldMultiplier:
                case ConsumableType.StartUpHealth:
                case ConsumableType.DamageBlock:
                case ConsumableType.Resurrection:
                case ConsumableType.ScoreMultiplier:
                case ConsumableType.FreezeBooster:
                case ConsumableType.BlockerBooster:
                case ConsumableType.DeadlyRocketBooster:
                case ConsumableType.EarthquakeBooster:
                case ConsumableType.HammerBooster:
                case ConsumableType.MasterKeyBooster:
                case ConsumableType.SplashShotBooster:
                    // A booster type missing from the profiles throws here; consumable types not
                    // listed in this switch produce no row.
                    var boosterProfile = boosters[consumablem.Type];
                    CreateRewardItem(boosterProfile.NameKey, "x" + consumablem.AddedAmount, boosterProfile.SpriteName, modifierIconSprite);
                    break;
            }
        }
    }

    private void CreateRewardItem(string nameText, string amountText, string iconSprite, string modifierIconSprite)
    {
        // Steam builds drop gold and stamina rows, and silver is shown as gold, so "+50" silver
        // appears as a gold row with the Gold icon.
        if (BuildSettings.AppVersionProfile.IsSteam)
        {
            if (nameText == "gold" || nameText == "stamina" || nameText == "extra_stamina")
                return;
        }

        if (BuildSettings.AppVersionProfile.IsSteam && nameText == "silver")
        {
            nameText = "gold";
            iconSprite = "Gold";
        }
            

        // The name is used as a localization key, including a booster profile's NameKey.
        nameText = Localization.Get(nameText);

        var rewardItem = NGUITools.AddChild(RewardItemsGrid.gameObject, RewardItemPrefab);
        var item = rewardItem.GetComponent<UIRewardItem>();
        item.NameLabel.text = nameText;
        item.AmountLabel.text = amountText;
        item.IconSprite.spriteName = iconSprite;
        item.ModifierSprite.spriteName = modifierIconSprite;

        _rewardExists = true;
    }
}
