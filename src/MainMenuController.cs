/*
 * Runs the main menu scene. It keeps a stack of open dialogs, shows each dialog from a prefab
 * under the 2D UI root, and decides which tutorial, prompt or dialog appears when the scene
 * starts. ShowDialog pushes a DialogData entry and hides or destroys earlier dialogs that asked
 * for it. HideDialog removes an entry, runs its hide action, and then reactivates the dialog
 * beneath or rebuilds it through its creation function. Update sends the back button to HideDialog
 * or the quit dialog and allows map navigation only while the map is on top. Static fields keep
 * state across scene reloads, so Start can compare the opened levels with the snapshot the
 * preloader took before a level loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FatalFight;
using FatalFight.GUI;
using FatalFight.Shop;
using JetBrains.Annotations;
using MasterGame;
using MoreLinq;
using ZentaRia.Utility;
using UniversalLib;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// The single live instance is exposed through Instance. Awake sets it, and OnDestroy clears it
/// only when it still points to this object.
/// </summary>
public class MainMenuController : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// Each reference below names a resource path. ShowDialog instantiates the one it is given and
    /// also compares prefabs to find duplicates and to locate stack entries.
    /// </summary>
    public PrefabWeakReference CustomizeShopPrefub = new PrefabWeakReference("GUI/Dialogs/CustomizationShop");
    public PrefabWeakReference PreloaderPrefab = new PrefabWeakReference("GUI/Dialogs/Preloader");
    public PrefabWeakReference StartLevelDialogPrefab = new PrefabWeakReference("GUI/Dialogs/LevelStartDialog");
    public PrefabWeakReference SkillSelectorPrefab = new PrefabWeakReference("GUI/Dialogs/SkillSelector");
    public PrefabWeakReference StartScreenPrefab = new PrefabWeakReference("GUI/Dialogs/StartScreen");
    public PrefabWeakReference GateShopPrefab = new PrefabWeakReference("GUI/Dialogs/GateShop");
    public PrefabWeakReference MapGuiPrefab = new PrefabWeakReference("GUI/Dialogs/MapGui");
    public PrefabWeakReference QuitDialogPrefab = new PrefabWeakReference("GUI/Dialogs/Popup");
    public PrefabWeakReference GiftsDialogPrefab = new PrefabWeakReference("GUI/Dialogs/GiftsDialog");
    public PrefabWeakReference HealthDialogPrefab = new PrefabWeakReference("GUI/Dialogs/MainShopDialog");
    public PrefabWeakReference RateDialogPrefab = new PrefabWeakReference("GUI/Dialogs/RateDialog");
    public PrefabWeakReference DoYouLikeGameDialogPrefab = new PrefabWeakReference("GUI/Dialogs/DoYouLikeGameDialog");
    public PrefabWeakReference FeedbackStartDialogPrefab = new PrefabWeakReference("GUI/Dialogs/FeedbackStartDialog");
    public PrefabWeakReference FeedbackEndDialogPrefab = new PrefabWeakReference("GUI/Dialogs/FeedbackEndDialog");
    public PrefabWeakReference DonateDialogPrefab = new PrefabWeakReference("GUI/Dialogs/DonateDialog");
    public PrefabWeakReference RecievedPopupPrefab = new PrefabWeakReference("GUI/Dialogs/ItemReceivedPopup");
    public PrefabWeakReference TutorialNotePrefab = new PrefabWeakReference("GUI/Tutorial/MapTutorialNote");
    public PrefabWeakReference MapSkillTutorialPrefab = new PrefabWeakReference("GUI/Dialogs/SkillTutorialMap");
    public PrefabWeakReference MapItemTutorialPrefab = new PrefabWeakReference("GUI/Dialogs/ItemTutorialMap");
    public PrefabWeakReference SkillRecievedPopupPrefab = new PrefabWeakReference("GUI/Dialogs/SkillReceivedPopup");
    public PrefabWeakReference BoosterSelectorPrefab = new PrefabWeakReference("GUI/Dialogs/BoosterSelectorDialog");
    public PrefabWeakReference ArenaDialogPrefab = new PrefabWeakReference("GUI/Dialogs/ArenaStartDialog");
    public PrefabWeakReference QuestDialogPrefab = new PrefabWeakReference("GUI/Dialogs/QuestsDialog");
    public PrefabWeakReference SynchronizationDialogPrefab = new PrefabWeakReference("GUI/Dialogs/SynchronizationDialog");
    public PrefabWeakReference SynchronizationPopupPrefab = new PrefabWeakReference("GUI/Dialogs/SyncPopup");
    public PrefabWeakReference ShareDialogPrefab = new PrefabWeakReference("GUI/Dialogs/ScreenshotShareDialog");
    public PrefabWeakReference AskFacebookLoginDialogPrefab = new PrefabWeakReference("GUI/Dialogs/AskFacebookLoginDialog");
    public PrefabWeakReference InvitedFriendsDialogPrefab = new PrefabWeakReference("GUI/Dialogs/InvitedFriendDialog");    
    public PrefabWeakReference ArenaLeaderboardDialogPrefab = new PrefabWeakReference("GUI/Dialogs/ArenaResultsDialog");
    public PrefabWeakReference FriendInviteDialogPrefab = new PrefabWeakReference("GUI/Dialogs/FriendInviteDialog");
    public PrefabWeakReference OptionsDialogPrefab = new PrefabWeakReference("GUI/Dialogs/OptionsDialog");
    public PrefabWeakReference InputMappingDialogPrefab = new PrefabWeakReference("GUI/Dialogs/InputMappingDialog");
    public PrefabWeakReference KeyMappingPopupPrefab = new PrefabWeakReference("GUI/Dialogs/KeyMappingPopup");
    public PrefabWeakReference RemoveAdsPopupPrefab = new PrefabWeakReference("GUI/Dialogs/RemoveAdsPopup");
    public PrefabWeakReference SpecialOfferDialogPrefab = new PrefabWeakReference("GUI/Dialogs/SpecialOffersDialog");

    /// <summary>
    /// Skill profiles keyed by asset name. InitSkillDictionary fills it at Start, and
    /// CheckPurchasedSkills and OpenAllSkills read it.
    /// </summary>
    private readonly Dictionary<string, SkillProfile> _skillMap = new Dictionary<string, SkillProfile>();

    /// <summary>
    /// Unlike the references above, no path is given in code, so its value comes only from the
    /// component's serialized data.
    /// </summary>
    public PrefabWeakReference GiftsReceivedPopupPrefab;

    public MainMenuCameraControllerProfile CameraProfile;
    /// <summary>
    /// Static, so it outlives the scene reload. When it is set, the next ShowMapGui selects that
    /// level and then clears the value.
    /// </summary>
    public static int? RestartedLevelIndex;
    /// <summary>
    /// Consumed once in Start, which clears it and opens the arena dialog.
    /// </summary>
    public static bool ShowArenaDialogAtLoad;
    /// <summary>
    /// True only until the first Start in the process, which shows the start screen. Later loads of
    /// the scene show the map, unless the skill tutorial has already shown it.
    /// </summary>
    public static bool FirstRun = true;

    private MainMenuCameraController _camera;
    private Map _gameMap;
    private int _currentLevelMaxScore;
    private int _currentLevelStars;
    private MainMenuPreloaderController _preloaderController;
    /// <summary>
    /// Highest opened level index, recorded by ShowPreloader before a level loads. Start and
    /// CheckForAskFacebookDialog compare it with the current value. The initial -100 never equals a
    /// real index minus one, so nothing counts as newly opened before the first snapshot. An
    /// empty-progress snapshot stores -1, so opening level 0 afterwards matches.
    /// </summary>
    private static int _prevLastOpenedLevelIndex = -100;

    /// <summary>
    /// Set by Start when level 0 has just been opened. ShowMapGui shows the two notes once and then
    /// clears it.
    /// </summary>
    private bool _showPostTutorialNote;
    /// <summary>
    /// Cache for CheckPurchasedSkills, where null means not computed yet.
    /// </summary>
    private bool? _hasPurchasedSkills = null;
    /// <summary>
    /// Level whose objectives dialog was open when the skill selector appeared, so the selector's
    /// hide action can reopen it. It is null otherwise.
    /// </summary>
    private LevelInfo _levelInfo;

    /// <summary>
    /// Found lazily by the UIRoot2D and UIRoot3D getters.
    /// </summary>
    private UIRoot _uiroot2d;
    private UIRoot _uiroot3d;

    /// <summary>
    /// Set when a rate prompt is deferred because a skill selector is open. The next HideDialog
    /// call clears it and retries.
    /// </summary>
    private bool _rateMeScheduled;

    /// <summary>
    /// Open dialogs, with the most recent on top. An entry hidden with DestroyOnHide stays on the
    /// stack with a destroyed (Unity null) object, and HideDialog skips or rebuilds such entries.
    /// </summary>
    public Stack<DialogData> Dialogs = new Stack<DialogData>();

    #endregion

    #region Properties

    /// <summary>
    /// When true, Update ignores the back button entirely.
    /// </summary>
    public bool LockEscape { get; set; }

    public static MainMenuController Instance { get; private set; }

    public Dictionary<string, SkillProfile> SkillMap
    {
        get { return _skillMap; }
    }

    /// <summary>
    /// Update uses this to allow camera navigation only while the campaign map is on top.
    /// </summary>
    public MainMenuState MenuState
    {
        get { return Dialogs.Any() ? Dialogs.Peek().State : MainMenuState.MainMenu; }
    }

    public UIRoot UIRoot3D
    {
        get
        {
            if (_uiroot3d == null)
            {
                // First root whose child camera uses perspective projection. A null result is not
                // cached, so the lookup repeats until such a root exists.
                _uiroot3d = UIRoot.list.FirstOrDefault(r => !r.GetComponentInChildren<Camera>().orthographic);
            }

            return _uiroot3d;
        }
    }

    public UIRoot UIRoot2D
    {
        get
        {
            if (_uiroot2d == null)
            {
                // Same lookup for the orthographic camera. Every dialog, note and sync popup in
                // this class except the preloader is added under this root.
                _uiroot2d = UIRoot.list.FirstOrDefault(r => r.GetComponentInChildren<Camera>().orthographic);
            }

            return _uiroot2d;
        }
    }

    #endregion

    #region MainFlowFunctions

    /// <summary>
    /// Skills load first because CheckPurchasedSkills reads _skillMap. The new-level checks run
    /// before choosing between the start screen and the map, so a tutorial coroutine can take over
    /// showing the map.
    /// </summary>
    private void Start()
    {
        InitSkillDictionary();

        _camera = FindObjectOfType<MainMenuCameraController>();
        if (_camera != null)
        {
            _camera.Init(CameraProfile);
        }

        _gameMap = FindObjectOfType<Map>();

        var data = InGameData.Instance;
        bool startedSync = false;

        // New-level detection needs loaded progress. Without it, Start only picks the start screen
        // or the map.
        if (data.ProgressLoaded)
        {
            var playerProgress = InGameData.Instance.Progress.PlayerProgress;
            var globalProgress = InGameData.Instance.Progress;
            if (playerProgress.Progress.Any())
            {
                // Largest level index among all levels with stored progress, which is the furthest
                // opened level.
                var currOpenedLevelIndex =
                    playerProgress.Progress.Values.Max(lpd => globalProgress.GetLevelIdxByName(lpd.LevelName));
                var selector =
                    LevelSelector.AllLevelSelectors.FirstOrDefault(ls => ls.LevelInfo.LevelIndex == currOpenedLevelIndex);

                // True only when exactly one more level is open than at the last preloader
                // snapshot. For example, a snapshot of 4 and a current index of 5 matches, while a
                // snapshot of 4 and a current index of 4 does not.
                if (currOpenedLevelIndex == _prevLastOpenedLevelIndex + 1)
                {
                    if (currOpenedLevelIndex == 0)
                    {
                        _showPostTutorialNote = true;
                    }

                    if (selector != null)
                    {
                        selector.ChangeDotsSequentally();
                    }

                    // A newly opened level that unlocks skills starts the skill tutorial, unless a
                    // skill purchase is pending validation. Otherwise a stored item tutorial
                    // request for the map is served.
                    if (selector != null && selector.LevelInfo.OpenedSkills.Count != 0 && !CheckPurchasedSkills())
                    {
                        StartCoroutine(SkillTutorialCoroutine(currOpenedLevelIndex,
                                                              selector.LevelInfo.OpenedSkills[0]));
                        // The coroutine shows the map itself, so this flag stops a second
                        // ShowMapGui call below.
                        startedSync = true;
                    }
                    else if (EncryptedPlayerPrefs.GetObject<ItemTutorialStatus>("ShowItemTutorial") ==
                             ItemTutorialStatus.RequestedMap)
                    {
                        ShowItemTutorial();
                    }
                }
            }
        }

        // On the first Start of the process, the start screen is pushed even when a tutorial
        // coroutine has already shown the map.
        if (FirstRun)
        {
            FirstRun = false;
            ShowStartScreen();
        }
        else if (!startedSync)
        {
            ShowMapGui();
        }

        if (ShowArenaDialogAtLoad)
        {
            ShowArenaDialogAtLoad = false;
            ShowArenaDialog(false);
        }

        // Refreshes selectors and gates so they match any progress read above.
        Refresh();

        SoundController.Instance.SetMusic(SoundControllerProfile.MusicSounds.Epic, false);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void ShowItemTutorial()
    {
        StartCoroutine(ItemTutorialCoroutine());
    }
    
    /// <summary>
    /// Moves the stored tutorial status to RequestedShop before anything is shown, so a later Start
    /// does not repeat the map step. It waits until the tutorial object is destroyed (Unity null)
    /// and then opens the customization shop.
    /// </summary>
    IEnumerator ItemTutorialCoroutine()
    {
        EncryptedPlayerPrefs.SetObject("ShowItemTutorial", ItemTutorialStatus.RequestedShop);
        this.ShowMapGui();

        var mapTutorial = NGUITools.AddChild(UIRoot2D.gameObject, MapItemTutorialPrefab);

        while (mapTutorial != null)
        {
            yield return null;
        }

        ShowCustomizeShop();
    }

    /// <summary>
    /// Index 5 gets the map tutorial, waits for it to be destroyed, and then runs the guided
    /// selector tutorial. Any other level only highlights the new skill, and also highlights the
    /// additional slots when the previous snapshot was 20.
    /// </summary>
    private IEnumerator SkillTutorialCoroutine(int currOpenedLevelIndex, string openedSkill)
    {
        ShowMapGui();

        if (currOpenedLevelIndex == 5)
        {
            var mapTutorial = NGUITools.AddChild(UIRoot2D.gameObject, MapSkillTutorialPrefab);

            while (mapTutorial != null)
            {
                yield return null;
            }
        }

        var skillSelectorObj = ShowSkillSelector();
        var skillSelector = skillSelectorObj.GetComponent<SkillSelectorDialogController>();

        if (currOpenedLevelIndex == 5)
        {
            skillSelector.StartTutorial(openedSkill);
        }
        else
        {
            if (_prevLastOpenedLevelIndex == 20)
            {
                skillSelector.HighlightAditionalSkillSlots();
            }

            skillSelector.HighlightNewSkill(openedSkill);
        }
    }

    /// <summary>
    /// Selectors update first, then gates refresh in ascending level index, so each gate sees
    /// current selector progress and refreshes after any gate earlier on the map.
    /// </summary>
    public void Refresh()
    {
        var levelSelectors = FindObjectsOfType<LevelSelector>();

        foreach (var ls in levelSelectors)
        {
            ls.UpdateProgress();
        }

        var gates = FindObjectsOfType<Gate>();
        foreach (var gate in gates.OrderBy(g => g.LevelSelector.LevelInfo.LevelIndex))
        {
            gate.Refresh();
        }
    }

    /// <summary>
    /// The gift popup is suppressed while the start screen is anywhere in the stack.
    /// </summary>
    public void OnGiftsReceived()
    {
        if (Dialogs.Any(d => d.Prefab == StartScreenPrefab))
        {
            return;
        }

        ShowGiftsRecievedPopup();
    }
    #endregion

    #region MonoBehavour methods

    /// <summary>
    /// Sets Instance before Start runs. If InGameData.Instance is null, it creates a GameObject
    /// carrying an InGameData component.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        if (InGameData.Instance == null)
        {
            var go = new GameObject("InGameData");
            go.AddComponent<InGameData>();
        }
    }

    /// <summary>
    /// Camera navigation follows the top dialog every frame. The back button opens the quit dialog
    /// when the start screen is the only entry. Otherwise it closes the top dialog through
    /// HideDialog, which leaves dialogs that are not back-closable in place.
    /// </summary>
    private void Update()
    {
        if (_camera != null)
        {
            _camera.EnableNavigation = MenuState == MainMenuState.CampaignMap;
        }

        if (InputHelper.BackButtonDown && !LockEscape)
        {
            if (Dialogs.Count == 1 && Dialogs.Peek().Prefab == StartScreenPrefab)
            {
                ShowQuitDialog();
            }
            else
            {
                HideDialog(true);
            }
        }
    }

    #endregion

    #region ShowDialogs

    public void ShowQuitDialog()
    {
        // Back-closable. Only the Yes handler is attached, and it quits the application.
        var dialog = ShowDialog(QuitDialogPrefab, MainMenuState.QuitDialog, true);

        var popupController = dialog.GetComponent<PopupController>();

        popupController.Init("quit_question", PopupController.PopupType.None, true, 0);

        popupController.YesClick += () => Application.Quit();
    }

    /// <summary>
    /// The map entry is back-closable and hidden by dialogs that ask for it. It is destroyed rather
    /// than deactivated when hidden, and it is rebuilt by calling ShowMapGui again when it returns
    /// to the top. Its hide action shows the start screen. The note, prompts and restarted-level
    /// selection run even when the map is already stacked, because ShowDialog then returns the
    /// existing object.
    /// </summary>
    private GameObject ShowMapGui()
    {
        if (_showPostTutorialNote)
        {
            StartCoroutine(PostTutorialNoteCoroutine());
            _showPostTutorialNote = false;
        }
        
        var dialog = ShowDialog(MapGuiPrefab, MainMenuState.CampaignMap,
                                true,
                                false,
                                true,
                                ShowStartScreen, destroyOnHide: true, creationFunc: () => ShowMapGui());

        // The rate prompt is checked only when the login prompt was not shown this time.
        if (!CheckForAskFacebookDialog())
        {
            CheckForRateDialog();
        }

        // Consumes RestartedLevelIndex once, so the replayed level's dialog opens over the map.
        if (RestartedLevelIndex != null)
        {
            var selector =
                LevelSelector.AllLevelSelectors.FirstOrDefault(ls => ls.LevelInfo.LevelIndex == RestartedLevelIndex.Value);

            SelectLevel(selector);
            RestartedLevelIndex = null;
        }

        return dialog;
    }

    /// <summary>
    /// Shows the login prompt only when the player is not logged in, the opened level changed since
    /// the snapshot, and the snapshot index is one of the listed values. It shows at most once per
    /// value. Asked values are kept as a comma-separated string: starting empty, asking at 12
    /// stores ",12" and then 21 makes ",12,21", and Split finds an index in that list.
    /// </summary>
    private bool CheckForAskFacebookDialog()
    {
        if (SocialNetworkManager.FacebookController.IsLoggedIn)
        {
            return false;
        }

        var playerProgress = InGameData.Instance.Progress.PlayerProgress;
        var globalProgress = InGameData.Instance.Progress;
        if (!playerProgress.Progress.Any())
        {
            return false;
        }

        var currOpenedLevelIndex = playerProgress.Progress.Values.Max(lpd => globalProgress.GetLevelIdxByName(lpd.LevelName));

        var showAskDialog = false;

        if (currOpenedLevelIndex != _prevLastOpenedLevelIndex)
        {
            if (_prevLastOpenedLevelIndex == 12 ||
                _prevLastOpenedLevelIndex == 21 ||
                _prevLastOpenedLevelIndex == 35 ||
                _prevLastOpenedLevelIndex == 56)
            {
                // A null read becomes an empty string, which splits into one empty item and
                // matches no index.
                var loggedInCheck = EncryptedPlayerPrefs.GetObject<string>("AskFacebookLogin") ?? string.Empty;
                showAskDialog = !loggedInCheck.Split(',').Contains(_prevLastOpenedLevelIndex.ToString());
                if (showAskDialog)
                {
                    EncryptedPlayerPrefs.SetObject("AskFacebookLogin", loggedInCheck + ',' + _prevLastOpenedLevelIndex);
                    ShowAskFacebookLoginDialog();
                }
            }
        }
        
        return showAskDialog;
    }

    /// <summary>
    /// The first note is destroyed after 2 seconds. The second appears at the 2-second mark and
    /// lasts 2.3 seconds. Neither note is pushed on the dialog stack.
    /// </summary>
    private IEnumerator PostTutorialNoteCoroutine()
    {
        Destroy(ShowTutorialNote("teach_this_is_map_1"), 2);
        yield return new WaitForSeconds(2);
        Destroy(ShowTutorialNote("teach_this_is_map_2"), 2.3f);
    }

    /// <summary>
    /// An available level without a Gate becomes the current level. Its best score and stars are
    /// stored, and the objectives dialog opens unless showLevelDialog is false or a rate dialog is
    /// stacked. A gate reacts only when it is closed, is the first closed gate, and is available. A
    /// coming-soon gate shows an info popup, and other gates try to open with stars and fall back
    /// to the gate shop.
    /// </summary>
    public void SelectLevel(LevelSelector levelSelector, bool showLevelDialog = true)
    {
        var gate = levelSelector.GetComponent<Gate>();
        if (gate == null && levelSelector.IsAvaliable)
        {
            InGameData.Instance.CurrentLevelName = levelSelector.LevelName;
            // The best score arrives through the out parameter. The return value is not used here.
            InGameData.Instance.GetCurrentLevelProgress(out _currentLevelMaxScore);
            _currentLevelStars = levelSelector.StarsCount;

            if (showLevelDialog && Dialogs.All(dd => dd.Prefab != RateDialogPrefab))
            {
                ShowStartLevelDialog(levelSelector.LevelInfo);
            }
        }
        else if (gate != null && !gate.IsOpened && gate.IsFirstClosedGate && levelSelector.IsAvaliable)
        {
            if (!gate.IsComingSoon)
            {
                InGameData.Instance.CurrentLevelName = levelSelector.LevelName;
                
                if (!gate.TryOpenWithStars())
                {
                    ShowGateShop();
                }
            }
            else
            {
                DialogUtility.ShowPopup("episode_coming_soon", type: PopupController.PopupType.Info);
            }
        }
    }

    #endregion

    #region StateHandlers

    /// <summary>
    /// Gives each map level without progress a score of 0. cheated stays true only when every level
    /// that lacked progress has "gate" in its name, which includes the case where none lacked any.
    /// In that case every level gets 10000000, so a first call opens levels and a second call
    /// raises them all. Gates open, except coming-soon ones, whose progress is reset, and progress
    /// is saved.
    /// </summary>
    public void OpenAllLevels()
    {
        var allLevelNames = _gameMap.GetAllMapLevelNames();
        int _;
        var cheated = true;
        foreach (var levelName in allLevelNames)
        {
            if (InGameData.Instance.GetCurrentPlayerProgress(levelName, out _))
            {
                continue;
            }

            if (!levelName.Contains("gate"))
            {
                cheated = false;
            }

            InGameData.Instance.SetCurrentPlayerProgress(levelName, 0);
        }

        if (cheated)
        {
            foreach (var levelName in allLevelNames)
            {
                InGameData.Instance.SetCurrentPlayerProgress(levelName, 10000000);
            }
        }

        var selectors = FindObjectsOfType<LevelSelector>();
        foreach (var ls in selectors)
        {
            ls.UpdateProgress();
        }

        var gates = FindObjectsOfType<Gate>();
        foreach (var gate in gates)
        {
            if (!gate.IsComingSoon)
            {
                gate.Open();
            }
            else
            {
                InGameData.Instance.ResetCurrentPlayerProgress(gate.LevelSelector.LevelName);
            }
        }

        InGameData.Instance.SaveProgress();
    }

    /// <summary>
    /// Walks the selector chain from the level without a predecessor and gives score 0 to each
    /// level lacking progress. It stops at a gate that is closed or coming soon, then saves.
    /// </summary>
    public void OpenEpisode()
    {
        var selector = FindObjectsOfType<LevelSelector>().First(ls => ls.PrevSelector == null);
        int _;

        while (selector != null)
        {
            var gate = selector.GetComponent<Gate>();

            if (gate != null && (!gate.IsOpened || gate.IsComingSoon))
            {
                break;
            }

            if (!InGameData.Instance.GetCurrentPlayerProgress(selector.LevelName, out _))
            {
                InGameData.Instance.SetCurrentPlayerProgress(selector.LevelName, 0);
            }

            if (gate != null && !gate.IsComingSoon)
            {
                gate.Open();
            }

            selector.UpdateProgress();
            selector = selector.NextLevel;
        }

        InGameData.Instance.SaveProgress();
    }

    /// <summary>
    /// Starts at the last opened level and walks forward, opening the non-coming-soon gates it
    /// passes. The first level without progress gets GoldStarScore when maxScore is true, or 0
    /// otherwise, and the walk ends there, so at most one level opens per call. A coming-soon gate
    /// also stops the walk.
    /// </summary>
    public void OpenNextLevel(bool maxScore)
    {
        var selector = FindObjectsOfType<LevelSelector>().FirstOrDefault(ls => ls.IsLastOpenedLevel);
        int _;

        while (selector != null)
        {
            var gate = selector.GetComponent<Gate>();

            if (gate != null && gate.IsComingSoon)
            {
                break;
            }

            if (!InGameData.Instance.GetCurrentPlayerProgress(selector.LevelName, out _))
            {
                selector.ChangeDotsSequentally();
                InGameData.Instance.SetCurrentPlayerProgress(
                    selector.LevelName, maxScore ? selector.LevelInfo.GoldStarScore : 0);

                break;
            }

            if (gate != null && !gate.IsComingSoon)
            {
                gate.Open();
            }

            selector.UpdateProgress();
            selector = selector.NextLevel;
        }

        InGameData.Instance.SaveProgress();
    }

    /// <summary>
    /// Clears the rated flag so CheckForRateDialog can prompt again, and sets the stored
    /// LastRateDialogTime string to "0".
    /// </summary>
    public void ResetRatePopup()
    {
        PlayerPrefs.SetString("LastRateDialogTime", "0");
        InGameData.IsRated = false;
    }

    /// <summary>
    /// Empties progress, updates selectors, closes every gate, saves, and asks the server to reset.
    /// It then deletes all encrypted prefs, which also removes flags such as the item tutorial
    /// status and the asked-login list.
    /// </summary>
    public void ResetProgress()
    {
        InGameData.Instance.Progress.CreateEmptyProgress();

        var selectors = FindObjectsOfType<LevelSelector>();
        foreach (var ls in selectors)
        {
            ls.UpdateProgress();
        }

        var gates = FindObjectsOfType<Gate>();
        foreach (var gate in gates)
        {
            gate.Close();
        }

        InGameData.Instance.SaveProgress();

        ServerController.Instance.ResetProgress();
        EncryptedPlayerPrefs.DeleteAll();
    }

    public void OpenAllSkills()
    {
        // Closes any open skill selector before unlocking every loaded skill, then saves.
        HideDialog(false, SkillSelectorPrefab);
        foreach (var skill in SkillMap)
        {
            InGameData.Instance.UnlockSkill(skill.Key);
        }

        InGameData.Instance.SaveProgress();
    }

    public void ResetSkills()
    {
        // Closes any open skill selector before clearing skills, then saves.
        HideDialog(false, SkillSelectorPrefab);
        InGameData.Instance.Progress.ClearSkills();
        InGameData.Instance.SaveProgress();
    }

    /// <summary>
    /// Shows the preloader first, which also takes the opened-level snapshot, then records the
    /// level name both in Global and in encrypted prefs.
    /// </summary>
    public void StartLevelLoading()
    {
        ShowPreloader();
        Global.LastPlayedLevel = InGameData.Instance.CurrentLevelName;
        EncryptedPlayerPrefs.SetObject("Global.LastPlayedLevel", Global.LastPlayedLevel);
    }

    /// <summary>
    /// Replaces any earlier preloader and adds the new one under the first UIRoot found, not
    /// UIRoot2D. The snapshot of the highest opened level (-1 for empty progress) is taken only
    /// when a current player exists. Otherwise the earlier static value stays.
    /// </summary>
    private void ShowPreloader()
    {
        if (_preloaderController != null)
        {
            NGUITools.Destroy(_preloaderController.gameObject);
            _preloaderController = null;
        }

        var root = FindObjectOfType<UIRoot>();
        var preloader = NGUITools.AddChild(root.gameObject, PreloaderPrefab);
        
        var currentPlayer = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
        
        if (currentPlayer != null)
        {
            var globalProgress = InGameData.Instance.Progress;
            
            _prevLastOpenedLevelIndex = globalProgress.PlayerProgress.Progress.Count == 0 ?
                -1 :
                globalProgress.PlayerProgress.Progress.Values.Max(lpd => globalProgress.GetLevelIdxByName(lpd.LevelName));
        }
        
        _preloaderController = preloader.GetComponent<MainMenuPreloaderController>();
    }

    /// <summary>
    /// Does nothing when no preloader exists.
    /// </summary>
    private void SetPreloaderWaitForTap()
    {
        if (_preloaderController == null)
        {
            return;
        }

        _preloaderController.SetReady();
    }

    #endregion
    
    #region Private methods

    /// <summary>
    /// Reloads every SkillProfile under DesignData/Skills, keyed by asset name. Dictionary.Add
    /// throws on a duplicate name.
    /// </summary>
    private void InitSkillDictionary()
    {
        _skillMap.Clear();

        var skills = Resources.LoadAll<SkillProfile>("DesignData/Skills");

        foreach (SkillProfile skill in skills)
        {
            _skillMap.Add(skill.name, skill);
        }
    }

    /// <summary>
    /// Returns the cached answer unless forceCheck is set. The scan stops at the first skill whose
    /// purchase is pending validation and caches true. When none match, the cache stays null and
    /// the result is false, so the next call scans again. An empty skill map caches false.
    /// </summary>
    public bool CheckPurchasedSkills(bool forceCheck = false)
    {
        if (_hasPurchasedSkills != null && !forceCheck)
        {
            return _hasPurchasedSkills.Value;
        }

        if (!_skillMap.Any())
        {
            _hasPurchasedSkills = false;
            return false;
        }

        foreach (var skill in _skillMap.Values)
        {
            if (BillingController.Instance.HasNonValidatedProduct(skill.Purchase))
            {
                _hasPurchasedSkills = true;
                break;
            }
        }

        return _hasPurchasedSkills != null && _hasPurchasedSkills.Value;
    }

    /// <summary>
    /// Null input only logs an error. Tutorial levels skip the objectives dialog: a popup's
    /// callback sets the current level and starts loading. Other levels push the objectives dialog
    /// with the star count stored by SelectLevel and remember the level for the skill selector.
    /// </summary>
    public void ShowStartLevelDialog(LevelInfo levelInfo)
    {
        if (levelInfo == null)
        {
            Debug.LogError("levelInfo == null");
            return;
        }

        if (levelInfo.IsTutorial)
        {

            ZentaRia.Utility.DialogUtility.ShowPopup(
                "start_tutorial",
                () =>
                    {
                        InGameData.Instance.CurrentLevelName = levelInfo.name;
                        StartLevelLoading();
                    },
                type: PopupController.PopupType.Info);
            return;
        }

        var dialog = ShowDialog(StartLevelDialogPrefab, MainMenuState.LevelObjectives, true, disableIfNewDialogShown: true);
        var infoController = dialog.GetComponent<LevelInfoController>();
        infoController.LevelInfo = levelInfo;
        infoController.LevelProgress = _currentLevelStars;

        _levelInfo = levelInfo;
    }

    /// <summary>
    /// Keeps _levelInfo only when the selector opens over the objectives dialog. On hide, that
    /// objectives dialog is removed and a new one is pushed for the same level. The outer
    /// HideDialog then reactivates it as the new top entry.
    /// </summary>
    public GameObject ShowSkillSelector()
    {
        if (MenuState != MainMenuState.LevelObjectives)
        {
            _levelInfo = null;
        }

        return ShowDialog(SkillSelectorPrefab, MainMenuState.Skills, true, 
            disableIfNewDialogShown: true,
            hideAction: () =>
            {
                if (_levelInfo != null)
                {
                    HideDialog(false, StartLevelDialogPrefab);
                    ShowStartLevelDialog(_levelInfo);
                }
            });
    }

    public void ShowStartScreen()
    {
        // Not back-closable, so Update sends the back button to the quit dialog instead. Its hide
        // action shows the map.
        ShowDialog(StartScreenPrefab, MainMenuState.MainMenu, false, hideAction: () => ShowMapGui());
    }

    public void ShowGateShop()
    {
        ShowDialog(GateShopPrefab, MainMenuState.GateShop, true, disableIfNewDialogShown: true);
    }

    public GameObject ShowBoosterSelector()
    {
        return ShowDialog(BoosterSelectorPrefab, MainMenuState.BoosterSelector, true, disableIfNewDialogShown: true);
    }   

    public void ShowShareDialog(Texture2D screenshot, ScreenshotShareDialog.ScreenshotShareCallback callback)
    {
        // doNotHidePrevDialog keeps the dialog beneath visible. On hide, it also skips
        // reactivating the previous entry.
        var dialog = ShowDialog(ShareDialogPrefab, MainMenuState.ShareDialog, true, disableIfNewDialogShown: true, doNotHidePrevDialog: true);
        var shareDialog = dialog.GetComponent<ScreenshotShareDialog>();
        shareDialog.Init(screenshot, callback);
    }
    
    public GameObject ShowAskFacebookLoginDialog()
    {
        return ShowDialog(AskFacebookLoginDialogPrefab, MainMenuState.AskFacebookLoginDialog, true, disableIfNewDialogShown: true, doNotHidePrevDialog: true);
    }

    public void ShowInvitedFriendsDialog()
    {
        ShowDialog(InvitedFriendsDialogPrefab, MainMenuState.InvitedFriendsDialog, true, disableIfNewDialogShown: true);
    }

    public GameObject ShowFriendInviteDialog()
    {
        return ShowDialog(FriendInviteDialogPrefab, MainMenuState.FriendsInviteDialog, true, disableIfNewDialogShown: true);
    }
    
    public GameObject ShowArenaLeaderboardDialog()
    {
        return ShowDialog(ArenaLeaderboardDialogPrefab, MainMenuState.ArenaLeaderboardDialog, true);
    }        

    public void ShowGifts()
    {
        ShowDialog(GiftsDialogPrefab, MainMenuState.GiftSendDialog, true);
    }

    /// <summary>
    /// Returns null without pushing anything on platforms without in-app purchases, so callers must
    /// check the result. Otherwise it sets the shop's StartType after creation.
    /// </summary>
    [CanBeNull]
    public GameObject ShowMainShop(ItemType type, bool doNotHidePrevDialog = false)
    {
        if (!BuildSettings.PlatformInfo.IAPSupported)
        {
            return null;
        }

        var wnd = ShowDialog(HealthDialogPrefab, MainMenuState.HealthShop, true, disableIfNewDialogShown: true, doNotHidePrevDialog: doNotHidePrevDialog);        
        var shopDialog = wnd.GetComponent<FatalFight.Shop.MainShopDialog>();
        shopDialog.StartType = type;

        return wnd;
    }

    public void ShowGiftsRecievedPopup()
    {
        ShowDialog(GiftsReceivedPopupPrefab, MainMenuState.GiftReceivedPopup, true);
    }

    public void ShowSynchronizationDialog([NotNull]PlayerProgressBase serverProgress, [CanBeNull]Action<bool> callback)
    {
        // Not back-closable and shown over the current dialog. The dialog receives the server
        // progress and the optional callback.
        GameObject wnd = ShowDialog(SynchronizationDialogPrefab, MainMenuState.SynchronizationDialog, false, disableIfNewDialogShown: true, doNotHidePrevDialog: true);
        SynchronizationDialog dialog = wnd.GetComponent<SynchronizationDialog>();
        dialog.Init(serverProgress, callback);
    }

    public GameObject ShowRecievedPopup(UIAtlas atlas, string iconSprite, int count, GameObject effectPrefab = null)
    {
        // Overlay popup: it keeps the previous dialog visible and cannot be closed with the back
        // button.
        var wnd = ShowDialog(RecievedPopupPrefab, MainMenuState.GiftReceivedPopup, false, doNotHidePrevDialog: true);
        var dialog = wnd.GetComponent<ItemRecievedDialog>();
        dialog.Init(iconSprite, count, effectPrefab, atlas);

        return wnd;
    }

    public void ShowSkillRecievedPopup(Sprite iconSprite)
    {
        var win = ShowDialog(SkillRecievedPopupPrefab, MainMenuState.SkillReceivedPopup, false, doNotHidePrevDialog: true);
        var popup = win.GetComponent<SkillRecievedDialog>();
        popup.Init(iconSprite);
    }

    public void ShowDonateDialog()
    {
        ShowDialog(DonateDialogPrefab, MainMenuState.DonateDialog, true);
    }

    [UsedImplicitly]
    public void ShowDoYouLikeGameDialog()
    {
        ShowDialog(DoYouLikeGameDialogPrefab, MainMenuState.Popup, true);
    }

    public void ShowRateDialog()
    {
        if (BuildSettings.PlatformInfo.StoreRateSupported)
        {
            ShowDialog(RateDialogPrefab, MainMenuState.Popup, true);
        }
    }

    public void ShowFeedbackStartDialog()
    {
        ShowDialog(FeedbackStartDialogPrefab, MainMenuState.Popup, true);
    }

    public void ShowFeedbackEndDialog()
    {
        ShowDialog(FeedbackEndDialogPrefab, MainMenuState.Popup, true);
    }

    public void ShowArenaDialog(bool restoreStartScreen = false)
    {
        // The returned component's restore flag is set from restoreStartScreen.
        var ad = ShowDialog(ArenaDialogPrefab, MainMenuState.ArenaDialog, true, disableIfNewDialogShown: true).GetComponent<ArenaStartDialog>();
        ad.IsShoulsRestoreStartDialog = restoreStartScreen;
    }

    public void ShowCustomizeShop()
    {
        ShowDialog(CustomizeShopPrefub, MainMenuState.CustomizeShop, true);
    }

    public void ShowQuestDialog()
    {
        ShowDialog(QuestDialogPrefab, MainMenuState.QuestDialog, true);
    }

    public void ShowSpecialOfferDialog(MainPackShopItem packItem)
    {
        // Shares the HealthShop state with the main shop. The chosen pack is assigned after
        // creation.
        var dialog = ShowDialog(SpecialOfferDialogPrefab, MainMenuState.HealthShop, true);

        dialog.GetComponent<SpecialOffersDialog>().TargetItem = packItem;
    }

    public void ShowOptionsDialog()
    {
        ShowDialog(OptionsDialogPrefab, MainMenuState.OptionsDialog, true, doNotHidePrevDialog: true);
    }

    public InputMappingDialog ShowInputMappingDialog(bool useKeyboard)
    {
        var dialog = ShowDialog(InputMappingDialogPrefab, MainMenuState.InputMappingConfigDialog, true);
        var  controller = dialog.GetComponent<InputMappingDialog>();
        controller.Init(useKeyboard);

        return controller;
    }

    public GameObject ShowKeyMappingPopup()
    {
        return ShowDialog(KeyMappingPopupPrefab, MainMenuState.KeyMappingPopup, false, doNotHidePrevDialog: true);
    }

    /// <summary>
    /// Notes bypass the dialog stack, so the back button and HideDialog never touch them, and
    /// callers destroy them. The instance takes the prefab's local position and the localized text
    /// for messageKey.
    /// </summary>
    public GameObject ShowTutorialNote(string messageKey)
    {
        var note = NGUITools.AddChild(UIRoot2D.gameObject, TutorialNotePrefab);
        note.transform.localPosition = TutorialNotePrefab.Prefab.transform.localPosition;
        note.GetComponent<TutorialGuiNote>().Note.text = Localization.Get(messageKey);

        return note;
    }

    /// <summary>
    /// Shows a sync popup outside the dialog stack and returns a callback. Passing true reports
    /// success to the popup, and false reports failure.
    /// </summary>
    public Action<bool> ShowSynchronizationPopup()
    {
        var obj = NGUITools.AddChild(UIRoot2D.gameObject, SynchronizationPopupPrefab);
        SyncPopup popup = obj.GetComponent<SyncPopup>();

        return synced =>
        {
            if (synced)
            {
                popup.OnSucceed();
            }
            else
            {
                popup.OnFailed();
            }
        };
    }

    public void ShowRemoveAdsPopup()
    {
        ShowDialog(RemoveAdsPopupPrefab, MainMenuState.Popup, true);
    }

    /// <summary>
    /// A null prefab logs an error and returns null. When duplicates are not allowed and the prefab
    /// is already stacked, the existing instance is returned and nothing changes. Otherwise earlier
    /// dialogs marked to hide are destroyed or deactivated (unless doNotHidePrevDialog is set), and
    /// the new instance is added under UIRoot2D and pushed with its options.
    /// </summary>
    public GameObject ShowDialog(GameObject prefab,
                                 MainMenuState state,
                                 bool backButtonClose,
                                 bool allowSameDialogs = false,
                                 bool disableIfNewDialogShown = false,
                                 Action hideAction = null,
                                 bool destroyOnHide = false,
                                 Action creationFunc = null,
                                 bool doNotHidePrevDialog = false)
    {
        if (prefab == null)
        {
            Debug.LogError("MainMenuController.ShowDialog(): prefab == null");
            return null;
        }

        if (!allowSameDialogs && Dialogs.Any(d => d.Prefab == prefab))
        {
            return Dialogs.First(d => d.Prefab == prefab).Dialog; // aready shown
        }

        // Every stacked entry is checked, not only the top. Destroyed entries stay on the stack,
        // and HideDialog later rebuilds them. For example, with the map open, showing the gate
        // shop destroys the map, and closing the shop rebuilds it through ShowMapGui.
        foreach (var d in Dialogs)
        {
            if (d.HideWhenNewDialogShown && !doNotHidePrevDialog)
            {
                if (d.DestroyOnHide)
                {
                    Destroy(d.Dialog);
                }
                else
                {
                    NGUITools.SetActive(d.Dialog, false);
                }
            }
        }

        var dialog = NGUITools.AddChild(UIRoot2D.gameObject, prefab);
        Dialogs.Push(new DialogData
            {
                Dialog = dialog, 
                BackToClose = backButtonClose, 
                State = state, 
                Prefab = prefab,
                HideAction = hideAction, 
                HideWhenNewDialogShown = disableIfNewDialogShown,
                DestroyOnHide = destroyOnHide,
                CreationFunc = creationFunc,
                DoNotHidePrevDialog = doNotHidePrevDialog
            });

        return dialog;
    }

    /// <summary>
    /// With no target, it closes the top dialog. A target found by prefab, or by instance (which
    /// takes precedence), is removed from anywhere in the stack, unless it is not back-closable and
    /// the back button triggered the call. Its hide action runs, then the entry now on top is
    /// reactivated or rebuilt. A deferred rate prompt is retried first.
    /// </summary>
    public void HideDialog(
            bool backButtonUsed = false,
            GameObject hidingPrefab = null,
            GameObject hidingDialog = null)
    {
        if (_rateMeScheduled)
        {
            _rateMeScheduled = false;
            StartCoroutine(ShowRateDialogCoroutine());
        }

        DialogData dialog = null;
        if (hidingPrefab != null)
        {
            dialog = Dialogs.FirstOrDefault(d => d.Prefab == hidingPrefab);
        }

        if (hidingDialog != null)
        {
            dialog = Dialogs.FirstOrDefault(d => d.Dialog == hidingDialog);
        }

        if (dialog != null && !dialog.BackToClose && backButtonUsed)
        {
            return;
        }

        if (dialog != null)
        {
            var remainingDialogs = Dialogs.Where(d => d != dialog).ToArray();
            Dialogs = new Stack<DialogData>();
            // Stack enumeration runs top to bottom, so remainingDialogs[0] is the old top; pushing
            // from the end back to the start rebuilds the stack in its old order without the
            // removed entry. For example, a stack of A, B, C with C on top, hiding B, gives [C, A]
            // and pushes A then C.
            for (var i = remainingDialogs.Length - 1; i >= 0; i--)
            {
                Dialogs.Push(remainingDialogs[i]);
            }
        }
        
        // Pops until it reaches an entry whose object still exists. It stops without closing
        // anything when the stack is empty or when the top entry refuses the back button. A target
        // that was found but already destroyed also enters this loop, which then closes the top
        // entry.
        while (dialog == null || dialog.Dialog == null)
        {
            if (!Dialogs.Any() || (!Dialogs.Peek().BackToClose && backButtonUsed))
            {
                return;
            }

            dialog = Dialogs.Pop();
        }
        
        if (dialog.HideAction != null)
        {
            dialog.HideAction();
        }

        // Skipped when the closing dialog had kept the one beneath visible.
        if (!dialog.DoNotHidePrevDialog && Dialogs.Any())
        {
            var prevDialog = Dialogs.Peek();
            // Unity null means the previous dialog was destroyed when hidden. Its entry is
            // dropped, and its creation function rebuilds it by pushing a new entry.
            if (prevDialog.Dialog == null)
            {
                Dialogs.Pop();

                if (prevDialog.CreationFunc != null)
                {
                    prevDialog.CreationFunc();
                }
            }
            else
            {
                NGUITools.SetActive(prevDialog.Dialog, true);
            }
        }

        Destroy(dialog.Dialog);
    }

    /// <summary>
    /// Runs once per completed level, because IsLastLevelHasBeenComplete is cleared before parsing.
    /// It takes the highest-index level with a non-zero score and reads episode and level numbers
    /// from its name. For example, "ep2_level_5" becomes "2_level_5", then "2 5", giving episode 2,
    /// level 5, which qualifies. Names that do not give two integers end the check.
    /// </summary>
    private void CheckForRateDialog()
    {
        if (InGameData.IsRated)
        {
            return;
        }

        if (InGameData.Instance == null || !InGameData.Instance.IsLastLevelHasBeenComplete)
        {
            return;
        }

        InGameData.Instance.IsLastLevelHasBeenComplete = false;

        var completedLevel = InGameData.Instance.Progress.PlayerProgress.Progress.Values
                                .Where(l => l.Score != 0)
                                .OrderBy(l => InGameData.Instance.Progress.GetLevelIdxByName(l.LevelName))
                                .LastOrDefault();

        if (completedLevel == null)
        {
            return;
        }

        var levelNumbers = completedLevel.LevelName.Replace("ep", string.Empty).Replace("_level_", " ").Split(' ').ToList();

        if (levelNumbers.Count < 2)
        {
            return;
        }

        int episodeNumber, levelNumber;

        if (!int.TryParse(levelNumbers[0], out episodeNumber) || !int.TryParse(levelNumbers[1], out levelNumber))
        {
            return;
        }

        if (BuildSettings.PlatformInfo.StoreRateSupported)
        {
            if ((episodeNumber == 1 && (levelNumber == 6 || levelNumber == 10)) ||
                (episodeNumber > 1 && (levelNumber == 5 || levelNumber == 10)))
            {
                StartCoroutine(ShowRateDialogCoroutine());
            }
        }
    }

    /// <summary>
    /// Waits a quarter second, then defers if any stacked dialog carries a skill selector, and
    /// HideDialog retries on its next call. Otherwise it shows the do-you-like-game dialog, not the
    /// rate dialog.
    /// </summary>
    private IEnumerator ShowRateDialogCoroutine()
    {
        yield return new WaitForSeconds(0.25f);

        foreach (var dd in Dialogs)
        {
            if (dd.Dialog != null && dd.Dialog.GetComponent<SkillSelectorDialogController>() != null)
            {
                _rateMeScheduled = true;
                yield break;
            }
        }

        ShowDoYouLikeGameDialog();
    }
        
    public void RemoveAdsPurhase()
    {
        // Passes RemoveAdsPurhaseStartCoroutine to the info popup as its callback.
        DialogUtility.ShowPopup("adv_off", RemoveAdsPurhaseStartCoroutine, type: PopupController.PopupType.Info);
    }

    public void RemoveAdsPurhaseStartCoroutine()
    {
        StartCoroutine(NoAdsButton.StartBuyNoAdsCoroutine());
    }

    #endregion
    
    /// <summary>
    /// One stack entry: the live instance, the prefab used for lookups, the state reported by
    /// MenuState, and the options that ShowDialog and HideDialog act on.
    /// </summary>
    public class DialogData
    {
        /// <summary>
        /// Becomes Unity null after a DestroyOnHide hide, while the entry stays on the stack.
        /// </summary>
        public GameObject Dialog;
        public bool BackToClose;
        public MainMenuState State;
        public Action HideAction;
        public GameObject Prefab;
        public bool HideWhenNewDialogShown;
        public bool DestroyOnHide;
        /// <summary>
        /// Called by HideDialog to rebuild a destroyed dialog when it returns to the top. It is
        /// expected to push a fresh entry, as ShowMapGui does.
        /// </summary>
        public Action CreationFunc;
        public bool DoNotHidePrevDialog;
    }

    /// <summary>
    /// Values reported by MenuState. Several dialogs share Popup, HealthShop or GiftReceivedPopup,
    /// so a state alone does not identify one dialog.
    /// </summary>
    public enum MainMenuState
    {
        MainMenu,
        CampaignMap,
        HighScore,
        Skills,
        RenamePlayer,
        LevelObjectives,
        Loading,
        GateShop,
        QuitDialog,
        GiftSendDialog,
        HealthShop,
        GiftReceivedPopup,
        Popup,
        DonateDialog,
        SkillReceivedPopup,
        BoosterSelector,
        CustomizeShop,
        ArenaDialog,
        QuestDialog,
        SynchronizationDialog,
        ShareDialog,
        AskFacebookLoginDialog,
        InvitedFriendsDialog,
        ArenaLeaderboardDialog,
        FriendsInviteDialog,
        OptionsDialog,
        KeyMappingPopup,
        InputMappingConfigDialog
    }
}
