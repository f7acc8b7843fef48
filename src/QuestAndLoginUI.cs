using FatalFight.GUI;

using ZentaRia.Utility;

using UnityEngine;



public class QuestAndLoginUI : MonoBehaviour
{
    private void Start()
    {
        Analytics.LogScreen("Quests");
        // Opening this screen clears the first-login flag and saves it before loading quests.
        QuestAndEvents.QuestSystem.FirstLogin = false;
        EncryptedPlayerPrefs.SetObject("QuestFirstLogin", QuestAndEvents.QuestSystem.FirstLogin);
        QuestAndEvents.QuestSystem.Instance.TryLoadQuest();

        ControlsHelpDisplay.ShowActions(new[] { new ControlsAction(RewiredActions.Back, "input_back") });
    }



    public void Hide()
    {
        MainMenuController.Instance.HideDialog(false);
    }
}
