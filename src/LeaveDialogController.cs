/*
 * Asks the player to confirm leaving a level for the main menu or restarting it. Init sets the
 * dialog type before Start fills in the localized texts, the lives counter and the analytics
 * names. Yes and No both pass through Click, and the Restart branch can open the buttons again
 * when lives or stamina have run out. A confirmed answer runs DoAction, which takes a life outside
 * survival mode, saves progress, waits for the animation, and then goes to the main menu or to
 * booster selection. Escape counts as No.
 */
using System.Collections;
using ZentaRia.Utility;
using UnityEngine;

public class LeaveDialogController : MonoBehaviour
{
    public enum DialogType
    {
        GoToMainMenu,
        Restart,
    }

    public UILabel Title;
    public UILabel Message;
    public UIMedal Medal;
    public UILabel LiveCounter;

    public UIButton YesButton;
    public UIButton NoButton;

    /// <summary>
    /// Set after the first DoAction pass so that a life is deducted at most once.
    /// </summary>
    private bool _isLiveConsumed;
    private bool _isClicked;
    /// <summary>
    /// DoAction exits at once on any later run, so the dialog performs its action at most once.
    /// </summary>
    private bool _actionDone;

    /// <summary>
    /// The number of seconds to wait after a life is lost; the longer value applies when infinite
    /// lives are active.
    /// </summary>
    public float NormalAnimationTime = 1.5f;
    public float InfiniteAnimationTime = 2.25f;

    /// <summary>
    /// If Init is never called, this stays at GoToMainMenu, the enum's zero value.
    /// </summary>
    private DialogType CurrentDialogType { get; set; }

    private string TitleText
    {
        get
        {
            switch (CurrentDialogType)
            {
                case DialogType.GoToMainMenu:
                    return Localization.Get("leave_combat_title");
                case DialogType.Restart:
                    return Localization.Get("restart_combat_title");
                default:
                    return string.Empty;
            }
        }
    }

    private string MessageText
    {
        get
        {
            switch (CurrentDialogType)
            {
                case DialogType.GoToMainMenu:
                    return Localization.Get("leave_combat_message");
                case DialogType.Restart:
                    return Localization.Get("restart_combat_message");
                default:
                    return string.Empty;
            }
        }
    }

    private string AnalyticsDialogName
    {
        get
        {
            switch (CurrentDialogType)
            {
                case DialogType.GoToMainMenu:
                    return "Leave level";
                case DialogType.Restart:
                    return "Restart level";
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Must run before Start, because Start reads the type once to fill the texts and analytics
    /// names.
    /// </summary>
    public void Init(DialogType dialogType)
    {
        CurrentDialogType = dialogType;
    }

    private void Start()
    {
        if (Title != null)
            Title.text = TitleText;

        if (Message != null)
            Message.text = MessageText;

        if (LiveCounter != null && LiveController.Instance != null)
        {
            LiveCounter.text = string.Format("{0}/{1}", LiveController.Instance.Lives, LiveController.Instance.MaxLivesCount);
        }

        YesButton.GetComponent<ButtonAnalytics>().DialogName = AnalyticsDialogName;
        NoButton.GetComponent<ButtonAnalytics>().DialogName = AnalyticsDialogName;
    }

    private void OnEnable()
    {
        StartCoroutine(LogScreen());
    }

    private IEnumerator LogScreen()
    {
        // OnEnable can run before Init has set the type, so the logging waits one frame.
        yield return null;

        if (CurrentDialogType == DialogType.Restart)

            Analytics.LogScreen("Restart dialog");

        if (CurrentDialogType == DialogType.GoToMainMenu)

            Analytics.LogScreen("Quit level dialog");
    }

    private IEnumerator DoAction()
    {
        if (_actionDone) yield break;
        _actionDone = true;

        // A life is taken only outside survival mode, only once, and only when both controllers
        // exist.
        if (!_isLiveConsumed &&
            LiveController.Instance != null &&
            InGameData.Instance != null &&
            !Global.Instance.IsSurvival)
        {
            LiveController.Instance.OnLiveLost();
            InGameData.Instance.Progress.SaveProgress();
            yield return new WaitForSeconds(LiveController.Instance != null &&
                                            LiveController.Instance.HasInfinityLives
                                                ? InfiniteAnimationTime
                                                : NormalAnimationTime);
        }

        // Set even when no life was taken, so a later pass never deducts one.
        _isLiveConsumed = true;

        switch (CurrentDialogType)
        {
            case DialogType.GoToMainMenu:
                CombatSceneGuiMap.Instance.OnGuiGotoMainMenu();
                break;
            case DialogType.Restart:
                // The dialog hides before booster selection. Choosing boosters restarts the level,
                // and declining loads the main menu.
                NGUITools.SetActive(gameObject, false);
                CombatSceneGuiMap.Instance.ShowBoosterSelectionDialog(selected =>
                    {
                        if (selected)
                            CombatSceneGuiMap.Instance.OnGuiRestartLevel();
                        else
                            Global.Instance.LoadMainMenu();
                    });
                break;
        }
    }

    public void OnYes()
    {
        if (Click())
            OnYesEvent();
    }

    public void OnNo()
    {
        if (Click())
            OnNoEvent();
    }

    /// <summary>
    /// Lets Yes or No act only once and only while the combat GUI exists. Both buttons are disabled until
    /// then.
    /// </summary>
    private bool Click()
    {
        if (_isClicked || CombatSceneGuiMap.Instance == null)
            return false;

        _isClicked = true;
        YesButton.isEnabled = false;
        NoButton.isEnabled = false;

        return true;
    }

    private void OnYesEvent()
    {
        switch (CurrentDialogType)
        {
            case DialogType.GoToMainMenu:
                StartCoroutine(DoAction());
                break;
            case DialogType.Restart:
                // With no lives left, the shop opens instead, and the buttons and _isClicked are
                // reset so the player can answer again.
                if (!Global.Instance.IsSurvival && LiveController.Instance != null
                    && LiveController.Instance.Lives <= 0)
                {
                    CombatSceneGuiMap.Instance.OnGuiShowMainShop();
                    YesButton.isEnabled = true;
                    NoButton.isEnabled = true;
                    _isClicked = false;
                    return;
                }
                // In survival mode with no stamina, a popup is shown and the dialog reopens its
                // buttons the same way.
                if (Global.Instance.IsSurvival && StaminaController.Instance != null
                    && StaminaController.Instance.StaminaAmount <= 0)
                {
                    DialogUtility.ShowPopup("Not enough stamina");
                    YesButton.isEnabled = true;
                    NoButton.isEnabled = true;
                    _isClicked = false;
                    return;
                }

                if (Global.Instance.IsSurvival && StaminaController.Instance != null)
                {
                    // Stamina is spent before DoAction runs; in survival mode DoAction skips the
                    // life deduction.
                    StaminaController.Instance.ConsumeStamina();
                }

                StartCoroutine(DoAction());

                break;
        }
    }

    private void OnNoEvent()
    {
        // No returns to the level-complete dialog if the level is finished, otherwise to the pause
        // screen.
        if (Global.Instance.IsLevelComplete)
            CombatSceneGuiMap.Instance.ShowLevelCompeteDialog();
        else
            CombatSceneGuiMap.Instance.ShowPauseScreen(false);
    }

    private void Update()
    {
        // Escape goes through OnNo and therefore through Click's once-only guard.
        if (Input.GetKeyDown(KeyCode.Escape))
            OnNo();
    }
}
