using System;
using FatalFight.GUI;
using QuestAndEvents;

using ZentaRia.Utility;

using UnityEngine;



public class QuestAndLoginUI : MonoBehaviour
{
    /// <summary>
    /// A row for each quest difficulty, in QuestDifficulty's order: the day's quest, its progress,
    /// its reward's icon and, while the reward can be taken, the mark; a click on the row takes it.
    /// </summary>
    public UIRewardItem[] QuestItems;

    /// <summary>
    /// Shown while today's weekly reward has not been taken; a click takes it.
    /// </summary>
    public GameObject WeeklyReward;

    private void Start()
    {
        Analytics.LogScreen("Quests");
        // Opening this screen clears the first-login flag and saves it before loading quests.
        QuestAndEvents.QuestSystem.FirstLogin = false;
        EncryptedPlayerPrefs.SetObject("QuestFirstLogin", QuestAndEvents.QuestSystem.FirstLogin);
        QuestAndEvents.QuestSystem.Instance.TryLoadQuest();
        ShowQuests();

        ControlsHelpDisplay.ShowActions(new[] { new ControlsAction(RewiredActions.Back, "input_back") });
    }

    private void ShowQuests()
    {
        for (int i = 0; i < QuestItems.Length; i++)
        {
            Quest quest;
            UIRewardItem item = QuestItems[i];
            bool hasQuest = QuestSystem.AvailableQuests.TryGetValue((QuestDifficulty)i, out quest);
            item.gameObject.SetActive(hasQuest);
            if (!hasQuest)
            {
                continue;
            }

            item.NameLabel.text = Localization.Get(quest.name);
            item.AmountLabel.text = quest.CountProgress + "/" + quest.MaxProgress;
            item.IconSprite.spriteName = quest.Reward == null ? null : quest.Reward.SpriteName;
            item.ModifierSprite.gameObject.SetActive(QuestSystem.IsRewardAvailable(quest));
        }

        WeeklyReward.SetActive(WeeklyRewardSystem.RewardAvailable);
    }

    public void QuestClick(UIRewardItem item)
    {
        var difficulty = (QuestDifficulty)Array.IndexOf(QuestItems, item);
        Quest quest;
        if (QuestSystem.AvailableQuests.TryGetValue(difficulty, out quest) && QuestSystem.TakeReward(difficulty))
        {
            DialogUtility.ShowRecievedPopup(quest.Reward.SpriteName, 1);
        }

        ShowQuests();
    }

    public void WeeklyRewardClick()
    {
        QuestReward reward = WeeklyRewardSystem.Instance.TakeReward();
        if (reward != null)
        {
            DialogUtility.ShowRecievedPopup(reward.SpriteName, 1);
        }

        ShowQuests();
    }



    public void Hide()
    {
        MainMenuController.Instance.HideDialog(false);
    }
}
