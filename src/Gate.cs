/*
 * Controls a gate on the level-select map that keeps a level locked until it is opened by enough
 * stars or a restored purchase. Whether a gate is open is read from saved player progress for its
 * level, not stored on the gate. Start waits for progress to load, tries to open the gate if it is
 * the first closed one and its level is the last opened level, and snaps already-open gates open
 * at once. Opening or closing writes and saves progress, then refreshes every gate in level-index
 * order. Each frame the first closed gate moves the grayscale effect's start to its own screen
 * position.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UniversalLib;

public class Gate : MonoBehaviour
{
    [System.NonSerialized]
    public bool IsFirstClosedGate;
    public bool OpenByFriendsInviting;
    public int KeysToOpen = 2;
    public int StarsToOpen;
    public int FriendsToInvite = 5;
    public bool IsComingSoon;

    public ProductType ProductType;
    public Animator LockAnimator;

    public UILabel StarsLabel;

    [System.NonSerialized]
    public LevelSelector LevelSelector;

    Animator _animator;

    int _touchHash;
    int _stateHash;

    /// <summary>
    /// Values are written to the Animator integer parameter "State" on both the gate and lock
    /// animators.
    /// </summary>
    private enum State
    {
        Close = 0,
        Open = 1
    }

    bool _isTryingToOpenByKeys;

    /// <summary>
    /// Open when not marked coming soon and either the game data or the selector is missing, or a
    /// progress entry exists for this level name. The out value is not used; only the presence of
    /// an entry counts.
    /// </summary>
    public bool IsOpened
    {
        get
        {
            int progress;
            return !IsComingSoon && (InGameData.Instance == null || LevelSelector == null || InGameData.Instance.GetCurrentPlayerProgress(LevelSelector.LevelName, out progress));
        }
    }
    static bool _startRefreshDone = false;
    void Awake()
    {
        _stateHash = Animator.StringToHash("State");
        _touchHash = Animator.StringToHash("Touch");
        _animator = GetComponent<Animator>();
        _animator.logWarnings = false;
        // Overwrites any assigned value, so the LevelSelector on the same GameObject is always the
        // one used.
        LevelSelector = GetComponent<LevelSelector>();
    }

    IEnumerator Start()
    {
        // Every later step reads saved progress, so nothing runs until InGameData exists and
        // reports progress loaded.
        while (InGameData.Instance == null || !InGameData.Instance.ProgressLoaded)
        {
            yield return null;
        }
        yield return null; yield return null;
        if (!IsOpened && IsFirstClosedGate && LevelSelector.IsLastOpenedLevel && !IsComingSoon)
        {
            // The current level name is set before TryOpenWithStars, which may open the gate and
            // save progress.
            InGameData.Instance.CurrentLevelName = LevelSelector.LevelName;
            TryOpenWithStars();
        }
        if (IsOpened)
        {
            // Passes no refresh here because the gate-wide refresh follows below.
            _animator.playbackTime = 100f;
            Open(false, true);
        }
        yield return null;
        if (!_startRefreshDone)
        {
            // Refreshes run in ascending LevelInfo.LevelIndex order.
            var gates = FindObjectsOfType<Gate>().OrderBy(g => g.LevelSelector.LevelInfo.LevelIndex);
            foreach (var gate in gates)
            {
                gate.Refresh();
            }
        }
        if (StarsLabel != null && StarsLabel.transform.parent.gameObject.activeSelf)
        {

                // The label's parent is hidden once the gate is open; otherwise it shows stars
                // owned over stars needed, such as "12/30".
                NGUITools.SetActive(StarsLabel.transform.parent.gameObject, !IsOpened);
                StarsLabel.text = PlayerProgressUtils.StarsCount + "/" + StarsToOpen;
            
        }
    }

    void OnClick()
    {
        // Clicking a closed gate only plays the touch animation; it does not try to open it.
        if (!IsOpened)
        {
            TouchAnimation();
        }
    }

    public void Open()
    {
        Open(true);
    }

    void Open(bool refresh, bool instantAnimation = false)
    {
        OpenAnimation(instantAnimation);
        // Progress is written only on the closed-to-open change; opening an already open gate only
        // replays the animation. Storing 0 for the level makes IsOpened true from then on.
        if (!IsOpened)
        {
            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, (int)SoundControllerProfile.GuiSounds.GateOpen);
            InGameData.Instance.SetCurrentPlayerProgress(LevelSelector.LevelName, 0);
            LevelSelector.ChangeDotsSequentally();
            if (LevelSelector.NextLevel != null)
                LevelSelector.NextLevel.UpdateProgress();
            LevelSelector.UpdateProgress();
            InGameData.Instance.SaveProgress();
        }
        if (refresh)
        {
            var gates = FindObjectsOfType<Gate>().OrderBy(g => g.LevelSelector.LevelInfo.LevelIndex);
            foreach (var gate in gates)
            {
                gate.Refresh();
            }
        }
        if (StarsLabel != null)
        {
            NGUITools.SetActive(StarsLabel.transform.parent.gameObject, false);
        }
    }

    /// <summary>
    /// Clearing the level's progress entry makes IsOpened false; all gates are then refreshed so
    /// the first-closed flag can move.
    /// </summary>
    public void Close()
    {
        CloseAnimation();
        if (IsOpened)
        {
            InGameData.Instance.ResetCurrentPlayerProgress(LevelSelector.LevelName);
            LevelSelector.NextLevel.UpdateProgress();
            InGameData.Instance.SaveProgress();
        }
        var gates = FindObjectsOfType<Gate>().OrderBy(g => g.LevelSelector.LevelInfo.LevelIndex);
        foreach (var gate in gates)
        {
            gate.Refresh();
        }
    }

    public void Refresh()
    {
        // 2 lies past the right edge of viewport space (0 to 1); LateUpdate replaces it for
        // whichever gate ends up first closed.
        GrayscaleEffect.Instance.GrayStart = 2f;
        if(LevelSelector.NumberLabel != null)
        NGUITools.SetActive(LevelSelector.NumberLabel.gameObject, !IsOpened);

        if (IsOpened)
        {
            IsFirstClosedGate = false;
            return;
        }

        // Walks back through every earlier level. For closed gates at levels 5 and 10, gate 10
        // finds gate 5 closed and clears its flag, while gate 5 finds none and sets it.
        for (LevelSelector currLevel = LevelSelector.PrevSelector; currLevel != null; currLevel = currLevel.PrevSelector)
        {
            var gate = currLevel.GetComponent<Gate>();
            if (gate != null && !gate.IsOpened)
            {
                IsFirstClosedGate = false;
                return;
            }
        }

        IsFirstClosedGate = true;
    }

    void LateUpdate()
    {
        if (IsFirstClosedGate && GrayscaleEffect.Instance != null && Camera.main != null)
        {
            // Viewport x of the gate, so the effect's start follows the gate as the camera
            // scrolls.
            GrayscaleEffect.Instance.GrayStart = Camera.main.WorldToViewportPoint(transform.position).x;
        }
    }

    void Update()
    {
    }

    void TouchAnimation()
    {
        _animator.speed = LockAnimator.speed = 1f;
        _animator.SetTrigger(_touchHash);
        LockAnimator.SetTrigger(_touchHash);
    }

    void OpenAnimation(bool instantAnimation = false)
    {
        // Speed 9999 makes the open transition finish almost at once for gates that load already
        // open.
        _animator.speed = LockAnimator.speed = instantAnimation ? 9999 : 1;
        _animator.SetInteger(_stateHash, (int)State.Open);
        LockAnimator.SetInteger(_stateHash, (int)State.Open);
    }

    void CloseAnimation()
    {
        _animator.speed = LockAnimator.speed = 1f;
        _animator.SetInteger(_stateHash, (int)State.Close);
        LockAnimator.SetInteger(_stateHash, (int)State.Close);
    }

    public bool TryOpenWithStars()
    {
        if (InGameData.Instance == null || InGameData.Instance.Progress == null)
            return false;

        var progress = InGameData.Instance.Progress.PlayerProgress;
        if (progress == null)
            return false;

        // A product restored either in saved progress or in the billing controller's list lets the
        // gate open regardless of stars.
        var isRestored = progress.RestoredProducts != null && progress.RestoredProducts.Any(x => x == ProductType);
        isRestored |= BillingController.Instance != null && BillingController.Instance.RestoredProducts != null && BillingController.Instance.RestoredProducts.Any(x => x == ProductType);

        var starsCount = PlayerProgressUtils.StarsCount;

        // With StarsToOpen 30 and 25 stars, the gate stays closed and false is returned unless the
        // product was restored.
        if (StarsToOpen > starsCount && !isRestored)
            return false;

        Open();
        InGameData.Instance.Progress.SaveProgress();

        return true;
    }
}
