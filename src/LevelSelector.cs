/*
 * Drives one level node on the main-menu map, showing the level number, stars, a bottom sprite and
 * a 3D medal from the player's saved progress. Selectors form a chain through NextLevel, and
 * InitPrevSelector sets the back-links. A level is available when it has no predecessor or the
 * predecessor's level has saved progress. UpdateProgress marks the node dirty, and the next Update
 * runs SaveAndUpdate, which refreshes this node and then each later node. ChangeDotsSequentally
 * plays a frame-by-frame unlock animation on this node and the next; while it runs,
 * _isDotsChangedSequentally keeps Refresh and UpdateProgress from overwriting the visuals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FatalFight.GUI;
using UnityEngine;
using MoreLinq;

public class LevelSelector : MonoBehaviour
{
    private const string StarFullSprite = "Star_Full";

    private const string StarEmptySprite = "Star_Empty";

    private const string BottomSpriteOpened = "MDot_W";
    private const string BottomSpriteClosed = "MCrest_W";

    /// <summary>
    /// Holds every enabled selector: OnEnable adds it and OnDisable removes it.
    /// </summary>
    public static List<LevelSelector> AllLevelSelectors = new List<LevelSelector>(); 

    public bool IsNotRequiredLevel;

    public LevelScenario Level;
    public LevelInfo LevelInfo;
    public LevelSelector NextLevel;
    /// <summary>
    /// Set only by the previous node's InitPrevSelector; it stays null for the first node of a
    /// chain.
    /// </summary>
    public LevelSelector PrevSelector { get; private set; }

    public string Number = "1";
    public UILabel NumberLabel;
    public UISprite BottomSprite;
    public GameObject MedalObject;

    public UISprite[] Stars;
    public int Score;
    /// <summary>
    /// Gives 0 when no LevelInfo is assigned; otherwise LevelInfo converts Score into a star count.
    /// </summary>
    public int StarsCount
    {
        get { return LevelInfo == null ? 0 : LevelInfo.GetStarsCount(Score); }
    }

    private bool _isAvaliable;
    /// <summary>
    /// Set by UpdateProgress and cleared in SaveAndUpdate, so the chain refresh is deferred to the
    /// next Update.
    /// </summary>
    private bool _isDirty; 

    /// <summary>
    /// Phase of the idle sine wobble in UpdateRotation; Start seeds it randomly so that medals do
    /// not swing in step.
    /// </summary>
    private float _smallRotationState;

    private static LevelSelectorProfile _profile;

    /// <summary>
    /// Loaded from Resources on first access and cached in a static field, so all selectors share
    /// one profile.
    /// </summary>
    public static LevelSelectorProfile Profile
    {
        get { return _profile ?? (_profile = Resources.Load<LevelSelectorProfile>("DesignData/GUI/LevelSelectorProfile")); }
    }

    public string LevelName
    {
        get { return LevelInfo == null ? string.Empty : LevelInfo.name; }
    }

    public bool IsAvaliable
    {
        // Outside play mode this is always true, so edit-time Refresh shows stars, sprite and
        // medal as open.
        get { return !Application.isPlaying || _isAvaliable; }
        private set
        {
            _isAvaliable = value;
            // Every assignment redraws the node, including when UpdateProgress sets the same value
            // again.
            Refresh();
        }
    }

    /// <summary>
    /// True when this level is playable but has no saved progress yet. That level is the current
    /// frontier, and its medal spins continuously.
    /// </summary>
    public bool IsLastOpenedLevel { get; private set; }

    /// <summary>
    /// While true, Refresh and UpdateProgress leave stars, medal, sprite and dots alone, so that
    /// the unlock coroutine controls them.
    /// </summary>
    private bool _isDotsChangedSequentally;

    [NonSerialized]
    public List<GameObject> Dots = new List<GameObject>();

    /// <summary>
    /// Walks back through PrevSelector to the nearest node that has a Gate and returns that gate's
    /// state, or true if the chain start has no gate. Example: chain A(gate closed) → B → C makes C
    /// report false.
    /// </summary>
    public bool IsEpisodeUnlocked
    {
        get
        {
            var gate = GetComponent<Gate>();
            if (gate != null)
                return gate.IsOpened;

            if (PrevSelector == null)
                return true;

            return PrevSelector.IsEpisodeUnlocked;
        }
    }

    private void OnEnable()
    {
        AllLevelSelectors.Add(this);
    }

    private void OnDisable()
    {
        AllLevelSelectors.Remove(this);
    }

    private void Start()
    {
        Refresh();

        _smallRotationState = UnityEngine.Random.value;

        // Starts the medal facing 180° plus a random yaw within ±MaxOpenedLevelAngle, the same
        // range the idle wobble uses.
        if (MedalObject != null && IsAvaliable)
            MedalObject.transform.rotation = Quaternion.Euler(0.0f, 180.0f + UnityEngine.Random.Range(-Profile.MaxOpenedLevelAngle, Profile.MaxOpenedLevelAngle), 0.0f);
    }

    /// <summary>
    /// Must run on each node before UpdateProgress, because availability and IsEpisodeUnlocked read
    /// PrevSelector.
    /// </summary>
    public void InitPrevSelector()
    {
        if (NextLevel == null)
            return;
        var nextLevelSelector = NextLevel.GetComponent<LevelSelector>();
        if (nextLevelSelector == null)
            return;
        nextLevelSelector.PrevSelector = this;
    }

    public void SelectLevel(bool showLevelDialog = true)
    {
        MainMenuController.Instance.SelectLevel(this, showLevelDialog);
    }

    public void UpdateProgress()
    {
        _isDirty = true;

        // A node with no LevelInfo is always locked, and its dots and gate are left untouched.
        if (LevelInfo == null)
        {
            IsAvaliable = false;
            return;
        }

        int prevScore;
        var opened = InGameData.Instance.GetCurrentPlayerProgress(LevelInfo.LevelName, out Score);

        IsAvaliable = PrevSelector == null || (PrevSelector.LevelInfo != null && InGameData.Instance.GetCurrentPlayerProgress(PrevSelector.LevelInfo.name, out prevScore));

        // During the unlock animation the coroutine colours the dots itself, so they are skipped
        // here.
        if (!_isDotsChangedSequentally)
            foreach (var dot in Dots)
            {
                var sprite = dot.GetComponentInChildren<UISprite>();
                sprite.color = opened ? Profile.OpenedLevelColor : Profile.ClosedLevelColor;
            }

        IsLastOpenedLevel = IsAvaliable && !opened;

        var gate = GetComponent<Gate>();

        if (gate != null)
            gate.Refresh();
    }

    public void ChangeDotsSequentally()
    {
        StartCoroutine(ChangeDotsSequentallyCoroutine());
    }

    /// <summary>
    /// The steps must stay in this order: hide the next node's visuals, wait four frames, reload
    /// progress, reset the dots to closed, colour them open one by one, then reveal the next node's
    /// sprite, effect, medal and stars, and try its gate.
    /// </summary>
    private IEnumerator ChangeDotsSequentallyCoroutine()
    {
        // The flag is raised on both nodes so that UpdateProgress and Refresh on either one cannot
        // show the next level early.
        _isDotsChangedSequentally = true;
        if (NextLevel != null) NextLevel._isDotsChangedSequentally = true;
        SetStars(StarsCount);

        if (NextLevel != null)
        {
            NextLevel.SetSprite(false);
            NextLevel.SetMedal(false, true);
            foreach (var star in NextLevel.Stars)
                NGUITools.SetActive(star.gameObject, false);
        }

        yield return null;
        yield return null;
        yield return null;
        yield return null;

        // This assignment to IsAvaliable calls Refresh, but Refresh stops after the number label
        // because the flag is set.
        UpdateProgress();

        SetStars(StarsCount);

        if (NextLevel != null)
        {
            NextLevel.UpdateProgress();

            //hack to hide sprite, till dots changing sequentally
            NextLevel.SetSprite(false);
            NextLevel.SetMedal(false, true);
        }

        this.SetSprite(true);
        this.SetMedal(true, true);

        // All dots start closed, so the timed loop below visibly opens them one at a time.
        foreach (var dot in Dots)
        {
            var sprite = dot.GetComponentInChildren<UISprite>();
            sprite.color = Profile.ClosedLevelColor;
        }

        if (NextLevel != null)
        {
            foreach (var dot in NextLevel.Dots)
            {
                var sprite = dot.GetComponentInChildren<UISprite>();
                sprite.color = Profile.ClosedLevelColor;
            }
        }

        // The star tweens played at the end then start from zero scale.
        if (NextLevel != null)
            foreach (var star in NextLevel.Stars)
                star.transform.localScale = Vector3.zero;

        var dotsSound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, (int)SoundControllerProfile.GuiSounds.OpenNewLevelDots);

        yield return null;
        yield return new WaitForSeconds(Profile.DotsColorChangeInterval);

        // Total duration is about (dot count + 1) × DotsColorChangeInterval, because there is one
        // wait before the loop and one wait per dot.
        foreach (var dot in Dots)
        {
            var sprite = dot.GetComponentInChildren<UISprite>();

            sprite.color = Profile.OpenedLevelColor;
            yield return new WaitForSeconds(Profile.DotsColorChangeInterval);
        }
        // The looping dots sound is faded out once the last dot is coloured.
        if (dotsSound != null)
            dotsSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, (int)SoundControllerProfile.GuiSounds.OpenNewLevel);

        if (NextLevel != null)
            NextLevel.SetSprite(true);


        _isDotsChangedSequentally = false;

        if (NextLevel != null)
            NextLevel._isDotsChangedSequentally = false;

        // The spawned effect is destroyed after five seconds.
        if (Profile.OpenLevelEffectPrefab != null && NextLevel != null)
        {
            var effect = Instantiate(Profile.OpenLevelEffectPrefab, NextLevel.transform.position, Profile.OpenLevelEffectPrefab.transform.rotation);
            Destroy(effect, 5.0f);
        }

        yield return new WaitForSeconds(Profile.MedalTextureChangeDelay);

        if (NextLevel != null)
            NextLevel.SetMedal(true, true);

        // forceActive shows the next node's stars even if its IsAvaliable is still false.
        if (NextLevel != null)
        {
            NextLevel.SetStars(NextLevel.StarsCount, true);

            foreach (var star in NextLevel.Stars)
            {
                var animations = star.GetComponents<UITweener>();
                foreach (var animation in animations)
                {
                    animation.PlayForward();
                }
            }
        }

        // Runs last, so the gate sees the star counts already set by UpdateProgress.
        if (NextLevel != null)
        {
            var gate = NextLevel.GetComponent<Gate>();
            if (gate != null)
                gate.TryOpenWithStars();
        }
    }

    private void OnClick()
    {
        if (!IsAvaliable)
            return;
        //if is not episode strart
        var gate = GetComponent<Gate>();

        // Survival levels check stamina and other levels check lives; a missing controller counts
        // as having life.
        var hasLife = LevelInfo.IsSurvival ? StaminaController.Instance == null || StaminaController.Instance.StaminaAmount > 0 : LiveController.Instance == null || LiveController.Instance.Lives > 0 || LiveController.Instance.HasInfinityLives;

        //if is not gate and has no lives then bank or live popup
        if (gate == null && !hasLife && MapGuiController.Instance != null)
            MapGuiController.Instance.MedalClick();
        else
            SelectLevel();
            
        // The camera glides toward the tapped level whatever the dialog decision was.
        MainMenuCameraController.Instance.OnLevelTouch(transform.position, false);
    }

    /// <summary>
    /// Marks this level as current only when it is available and the next node is missing or
    /// locked, which makes it the last available level in the chain.
    /// </summary>
    public void CheckForCurrent()
    {
        if (LevelInfo == null || !IsAvaliable)
        {
            return;
        }

        if (NextLevel != null)
        {
            var nextSelector = NextLevel.GetComponent<LevelSelector>();
            if (nextSelector == null || !nextSelector.IsAvaliable)
            {
                InGameData.Instance.CurrentLevelName = LevelInfo.LevelName;
                return;
            }
        }

        if (NextLevel == null)
        {
            InGameData.Instance.CurrentLevelName = LevelInfo.LevelName;
            return;
        }
    }
    
    private void Update()
    {
        UpdateRotation();

        // Refreshes progress without saving; saving happens only through the context-menu actions.
        if (_isDirty)
            SaveAndUpdate(false);
    }

    private void UpdateRotation()
    {
        // Skips the medal update when its renderer is off-screen.
        if (MedalObject == null || !MedalObject.GetComponent<Renderer>().isVisible)
            return;
        // The frontier medal spins by CurrentLevelRotationSpeed degrees per second; other medals
        // swing around 180° instead.
        if (IsLastOpenedLevel && !_isDotsChangedSequentally)
        {
            MedalObject.transform.rotation *= Quaternion.Euler(0.0f, Profile.CurrentLevelRotationSpeed * Time.deltaTime, 0.0f);
        }
        else
        {
            // One full swing (the phase advancing by 2) takes 2 × OpenedLevelRotationInterval
            // seconds. Example: with an interval of 1 s and a phase of 0.5, sin gives 1 and the
            // medal is at +MaxOpenedLevelAngle.
            _smallRotationState += Time.deltaTime / Profile.OpenedLevelRotationInterval;
            var rotation = Mathf.Sin(_smallRotationState * Mathf.PI) * Profile.MaxOpenedLevelAngle;
            MedalObject.transform.rotation = Quaternion.Euler(0.0f, rotation + 180.0f, 0.0f);
        }
    }

    private void OnValidate()
    {
        if (gameObject.activeInHierarchy)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        var episodeUnlocked = IsEpisodeUnlocked;

        // Gate nodes always show their number; other nodes show it only when their episode is
        // unlocked.
        if (NumberLabel != null)
            NumberLabel.text = episodeUnlocked || GetComponent<Gate>() != null ? Number : string.Empty;

        if (_isDotsChangedSequentally)
            return;

        SetStars(StarsCount);
        SetMedal(IsAvaliable, episodeUnlocked);
        SetSprite(IsAvaliable);
    }

    /// <summary>
    /// Example: count 2 with three stars gives two full stars and one empty star. A count above
    /// Stars.Length fills every star.
    /// </summary>
    private void SetStars(int count, bool forceActive = false)
    {
        if (Stars == null || Stars.Length == 0)
            return;

        for (int i = 0; i < count && i < Stars.Length; ++i)
        {
            Stars[i].spriteName = StarFullSprite;
            NGUITools.SetActive(Stars[i].gameObject, IsAvaliable || forceActive);
        }

        for (int i = count; i < Stars.Length; ++i)
        {
            Stars[i].spriteName = StarEmptySprite;
            NGUITools.SetActive(Stars[i].gameObject, IsAvaliable || forceActive);
        }
    }

    private void SetSprite(bool on)
    {
        if (BottomSprite != null)
        {
            BottomSprite.spriteName = on ? BottomSpriteOpened : BottomSpriteClosed;
            // A fully opened level with exactly three stars is tinted gold.
            BottomSprite.color = on ? (StarsCount == 3 ? Profile.GoldLevelColor : Profile.OpenedLevelColor) : Profile.ClosedLevelColor;
        }
    }

    private void SetMedal(bool on, bool episodeUnlocked)
    {
        if (MedalObject != null)
        {
            // When the episode is locked the medal is hidden, but its material is still chosen
            // below.
            NGUITools.SetActive(MedalObject, episodeUnlocked);

            if (Profile.UnknownMedalMaterial == null)
                Debug.LogError("medal materials is broken", this);

            // && binds tighter than ||, so the medal is unknown when it is off, when there is no
            // LevelInfo, or when a GameMode exists without a material. A null GameMode gets the
            // mob material.
            if (LevelInfo == null || LevelInfo.GameMode != null && LevelInfo.GameMode.MedalMaterial == null || !on)
                MedalObject.GetComponent<Renderer>().sharedMaterial = Profile.UnknownMedalMaterial;
            else if (LevelInfo.GameMode == null)
                MedalObject.GetComponent<Renderer>().sharedMaterial = Profile.MobMedalMaterial;
            else
                MedalObject.GetComponent<Renderer>().sharedMaterial = LevelInfo.GameMode.MedalMaterial;
        }
    }

    /// <summary>
    /// The editor context-menu actions edit saved progress and then save the chain.
    /// </summary>
    [ContextMenu("Reset Progress")]
    private void Reset()
    {
        if (InGameData.Instance == null)
            return;

        InGameData.Instance.ResetCurrentPlayerProgress(LevelName);
        SaveAndUpdate();
    }

    [ContextMenu("Open Bronze")]
    private void OpenBronze()
    {
        if (InGameData.Instance == null)
            return;

        InGameData.Instance.SetCurrentPlayerProgress(LevelName, LevelInfo.BronzeStarScore);
        SaveAndUpdate();
    }

    [ContextMenu("Open Gold")]
    private void OpenGold()
    {
        if (InGameData.Instance == null)
            return;

        InGameData.Instance.SetCurrentPlayerProgress(LevelName, LevelInfo.GoldStarScore);
        SaveAndUpdate();
    }

    /// <summary>
    /// Recurses down NextLevel, because each later node's availability depends on the one before
    /// it. Only the tail node saves, so progress is written once per call.
    /// </summary>
    private void SaveAndUpdate(bool save = true)
    {
        UpdateProgress();
        Refresh();

        _isDirty = false;

        if (NextLevel != null)
            NextLevel.SaveAndUpdate(save);
        else if (save)
            InGameData.Instance.SaveProgress();
    }

    /// <summary>
    /// Switching to a LevelInfo clears the scenario reference; a null argument leaves both
    /// unchanged.
    /// </summary>
    public void ExchangeLevelToLevelInfo(LevelInfo levelInfo)
    {
        if (levelInfo == null)
            return;
        LevelInfo = levelInfo;
        Level = null;
    }
}
