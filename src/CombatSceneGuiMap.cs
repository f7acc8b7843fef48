/*
 * Runs the combat-scene HUD as a singleton component. Each frame it places the left and right
 * hit-zone bars around the character and recomputes per-side flawless timers, which set the arrow
 * textures and range highlights. It also maintains health pips, the boss health bar, skill slots,
 * notifications and tutorial widgets. Dialogs are added under NearRoot and removed through
 * HideDialogs; opening one usually calls HideObjects, which records HUD objects in
 * _hiddenGameObjects, and ShowObjects restores and clears that list. LateUpdate recomputes the
 * highlight state and marks it dirty, so the first flawless-property read in the next frame
 * refreshes it once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FatalFight.Achievement;
using FatalFight.Shop;
using JetBrains.Annotations;
using ZentaRia.Utility;
using MasterGame;
using UnityEngine;
using UnityEngine.UI;

using Analytics = ZentaRia.Utility.Analytics;

public class CombatSceneGuiMap : MonoBehaviour
{	
	/// <summary>
	/// Selects how UpdateCombatModeTimer moves _combatModeTimer: BossMode ramps it up to the
	/// profile's HideShowHitRangeDuration, which slides the hit zones apart and off screen, and
	/// CombatMode ramps it back to zero. HideObjects also leaves HUD-tweened objects visible only
	/// outside BossMode.
	/// </summary>
	public enum CombatMode
	{
		CombatMode,
		BossMode,
	}

	/// <summary>
	/// Assigned in Awake and cleared in OnDestroy only while it still points at this object, so a
	/// newer instance's registration is not wiped.
	/// </summary>
	public static CombatSceneGuiMap Instance { get; private set; }

	public RectTransform LeftHitZone;
	public RectTransform RightHitZone;

	public Image RightRangeHighlight;
	public Image LeftRangeHighlight;

	public RawImage LeftHitZoneArrows;
	public RawImage RightHitZoneArrows;

    /// <summary>
    /// Alpha 0 hides a hit zone; Awake and character death set 0, and UpdateHitRange rewrites both
    /// groups on every call.
    /// </summary>
    public CanvasGroup LeftHitZoneCanvasGroup;
    public CanvasGroup RightHitZoneCanvasGroup;

	public Text EnemyCounter;
    public UISprite BossRedHealth;

    public UIGrid HealthGrid;
    public GameObject HealthSpritePrefab;

    public GameObject EnemyHitHint;
    public float EnemyHitHintOffestY;
	
	public GameObject RightBossHitHint;
	public GameObject LeftBossHitHint;

    public GameObject NotificationPrefab;
    public GameObject NotificationContainer;

    public UIScoreController ScoreController;
    public UIFlawlessCounterController FlawlessController;

    public GameObject SkillSplashPrefab;
    public GameObject SkillSlotPrefab;
    public GameObject EmptySkillSlotPrefab;

    public UISprite PauseButtonSprite;

    public GameObject BossGUIPrefab;
    private BossGUI _bossGUIInstance;
    public GameObject WeaponChargesPrefab;
    private GameObject _weaponCharges;
    private WeaponChargesWidget _weaponChargesWidget;

    /// <summary>
    /// Each PrefabWeakReference is built from a Resources path and passed straight to
    /// NGUITools.AddChild when its widget or dialog is created; the Prefab member is read where the
    /// prefab's authored local position must be copied.
    /// </summary>
    public PrefabWeakReference CharacterDeathPopup = new PrefabWeakReference("GUI/CombatScene/CharacterDeathPopup");

	public PrefabWeakReference PreloaderPrefab = new PrefabWeakReference("GUI/Dialogs/Preloader");
    public PrefabWeakReference BoosterSelectorPrefab = new PrefabWeakReference("GUI/Dialogs/BoosterSelectorDialog");
    public PrefabWeakReference PauseScreen = new PrefabWeakReference("GUI/PauseScreen/PauseScreen");
    public PrefabWeakReference LevelCompleteDialog = new PrefabWeakReference("GUI/Dialogs/LevelCompleteDialog");
	public PrefabWeakReference FailDialog = new PrefabWeakReference("GUI/Dialogs/LoseDialogContainer");
	public PrefabWeakReference LeaveDialog = new PrefabWeakReference("GUI/Dialogs/LeaveDialogContainer");
    public PrefabWeakReference HealthShopPrefab = new PrefabWeakReference("GUI/Dialogs/MainShopDialog");
    public PrefabWeakReference ResurrectionDialogPrefab = new PrefabWeakReference("GUI/Dialogs/ResurrectionDialog");
    public PrefabWeakReference ArenaResultsPrefab = new PrefabWeakReference("GUI/Dialogs/ArenaResultsDialog");
    public PrefabWeakReference BoosterActivatedPopupPrefab = new PrefabWeakReference("GUI/CombatScene/BoosterActivatedPopup");
    public PrefabWeakReference SpecialOffersDialog = new PrefabWeakReference("GUI/Dialogs/SpecialOffersDialog");

    public PrefabWeakReference TutorialFinger = new PrefabWeakReference("GUI/Tutorial/TutorialFinger");
    public PrefabWeakReference TutorialBubbleTop = new PrefabWeakReference("GUI/Tutorial/TutorialBubble");
    public PrefabWeakReference TutorialBossLeftBubble = new PrefabWeakReference("GUI/Tutorial/TutorialSubbossRightPopup");
    public PrefabWeakReference TutorialBossRightBubble = new PrefabWeakReference("GUI/Tutorial/TutorialSubbossLeftPopup");
    public PrefabWeakReference TutorialNote = new PrefabWeakReference("GUI/Tutorial/TutorialNote");
    public PrefabWeakReference TutorialHitRangeNote = new PrefabWeakReference("GUI/Tutorial/TutorialHitRange");
    public PrefabWeakReference TutorialBossHitRange = new PrefabWeakReference("GUI/Tutorial/TutorialBossHitRange");

    /// <summary>
    /// Holds objects deactivated by HideObjects or HideObject. ShowObjects reactivates them and
    /// clears the list, and HideBossGUI reactivates them without clearing it. Entries can be
    /// destroyed while listed, so readers skip nulls.
    /// </summary>
    private readonly List<GameObject> _hiddenGameObjects = new List<GameObject>();

    public GameObject PauseButton;

    /// <summary>
    /// Lifetime in seconds of a notification before it returns to the pool;
    /// FreeNotificationCoroutine counts the first second in scaled time and the rest in character
    /// time.
    /// </summary>
    public float NotificationLifetime = 3.0f;
    /// <summary>
    /// Scale assigned (not multiplied) to every existing notification when a new one arrives, so
    /// older ones all settle at this size, while their y shift accumulates once per later
    /// notification.
    /// </summary>
    public float OldNotificationsScale = 0.6f;
    public float OldNotificationYShift = -50.0f;

    /// <summary>
    /// Added to the character's start y to give the world height at which both hit-range edges are
    /// projected.
    /// </summary>
    public float HitRangeOffest = -0.15f;
    /// <summary>
    /// Maximum change per second, in world units, of the displayed hit range as it eases toward the
    /// character's full range in UpdateHitRange.
    /// </summary>
    public float HitRangeResizeSpeed = 100;
    public float MissOffestY = -0.02f;

    public Canvas Canvas;
	public CanvasScaler CanvasScaler;

    public UIRoot FarRoot;
    public UIRoot NearRoot;

    private Camera _camera;
    /// <summary>
    /// Refreshed by UpdateUIScale in Start and in every Update from NearRoot's pixel-size
    /// adjustment.
    /// </summary>
    public float NGUIScale { get; private set; }
    /// <summary>
    /// Factor that turns screen-pixel distances into canvas-local units; UpdateHitRange multiplies
    /// every projected offset by it.
    /// </summary>
    public float UnityScale { get; private set; }
    private bool _isHealthInited;
    /// <summary>
    /// True when the equipped weapon shoots projectiles; UpdateHitRange then stretches both zones
    /// to the screen edge instead of the melee range.
    /// </summary>
    public bool ExpandHitRange
    {
        get { return Global.Instance.Character != null && Global.Instance.Character.CurrentWeapon != null && Global.Instance.Character.CurrentWeapon.IsShotsProjectiles; }
    }

    /// <summary>
    /// Set true after each LateUpdate and cleared by UpdateRangeHighlight, so the flawless state is
    /// computed at most once per frame however often the properties are read.
    /// </summary>
    private bool _flawlessDirty = true;

    private CombatMode _combatMode = CombatMode.CombatMode;
    /// <summary>
    /// Kept within zero and the profile's HideShowHitRangeDuration; UpdateHitRange turns its
    /// fraction of that duration into the sideways slide of both hit zones.
    /// </summary>
    private float _combatModeTimer;

    public Material CanvasImageMaterial;
    public Material CanvasTextMaterial;

    #region Gui instances

    private GameObject _pauseScreenInstance;
    private GameObject _levelCompleteDialogInstance;
    private GameObject _failDialogInstance;
    private GameObject _resurrectionDialogInstance;
    private GameObject _leaveDialog;
    private GameObject _mainShopInstance;

    public event Action OnPreloaderClosed;

    #endregion
    
    /// <summary>
    /// Read through Global on every access rather than cached, so the current profile is always
    /// used.
    /// </summary>
    private CombatSceneGUIProfile _profile { get { return Global.Instance.CombatSceneGuiProfile; } }

    /// <summary>
    /// Set when resuming and cleared by ShowPauseScreen; OnPauseScreenFadeDone restores the HUD
    /// only while it is true.
    /// </summary>
    private bool _isResuming;

    public UIGrid SkillsGrid;
    public UIPanel DynamicPanel;
    public Animator DeathSaturationAnimator;

    /// <summary>
    /// Non-null while a warming GUI exists; HideObjects then also hides HUD-tweened children, which
    /// it otherwise keeps visible.
    /// </summary>
    private GameObject _warmingGameObject;

    private bool _isLeftFlawlessActive;
    private bool _isRightFlawlessActive;

    /// <summary>
    /// Reading either flawless property first brings the highlight state up to date for this frame
    /// if LateUpdate has marked it dirty.
    /// </summary>
    public bool IsLeftFlawlessActive 
    { 
        get 
        {
            if (_flawlessDirty)
            {
                UpdateRangeHighlight();
            }

            return _isLeftFlawlessActive;
        }
        private set { _isLeftFlawlessActive = value; }
    }
    public bool IsRightFlawlessActive 
    {     
        get
        {
            if (_flawlessDirty)
            {
                UpdateRangeHighlight();
            }

            return _isRightFlawlessActive;
        }
        private set { _isRightFlawlessActive = value; }
    }
    
    /// <summary>
    /// Captured once, on the first ShowBossGui or HideBossGui call, so that SetBossHealth always
    /// shrinks the bar relative to its authored full width and anchor.
    /// </summary>
    private float _bossHealthStartWidth;
    private int _bossHealthStartRightAnchor;

    /// <summary>
    /// Per-side flawless windows in seconds, decreased by the character's DeltaTime in each
    /// recomputation; a side counts as flawless while its timer stays above zero.
    /// </summary>
    private float _rightFlawlessTimer;
    private float _leftFlawlessTimer;

    /// <summary>
    /// Targets found in the previous recomputation; comparing them with the new ones detects a side
    /// gaining a target, which restarts that side's timer.
    /// </summary>
    private IInteractiveObject _oldLeftTarget;
    private IInteractiveObject _oldRightTarget;

    private bool _flawlessEndedLeft;
    private bool _flawlessEndedRight;

    /// <summary>
    /// Death popup created two seconds after the character is killed; Reset and
    /// OnCharacterResurrected destroy it.
    /// </summary>
    private GameObject _characterKilledPopup;

    /// <summary>
    /// Hit range currently drawn on each side, eased toward the full range with Mathf.MoveTowards
    /// so that range changes animate instead of jumping.
    /// </summary>
    private float _oldRightHitRange;
    private float _oldLeftHitRange;

    /// <summary>
    /// Collected once in Awake with FindObjectsOfType, which returns only active objects, so
    /// markers inactive at that moment are never toggled by the marker helpers.
    /// </summary>
    private List<GuiMarker> _guiMarkers;

    private bool _bossGuiInitialized;

    private MainMenuPreloaderController _preloader;

    /// <summary>
    /// Counts only the pause screen, level-complete and fail dialogs; the leave and resurrection
    /// dialogs do not make this true.
    /// </summary>
    public bool IsShowingDialog
    {
        get { return NGUITools.GetActive(_pauseScreenInstance) || NGUITools.GetActive(_levelCompleteDialogInstance)
            || NGUITools.GetActive(_failDialogInstance); 
        }
    }

	// Use this for initialization
	private void Awake ()
	{
	    // Registered first so other components can reach the HUD during their own Awake or Start.
	    Instance = this;

        // Zones stay hidden and inactive until the preloader closes; without a preloader they stay
        // inactive here, and only their alpha is later restored by UpdateHitRange.
        LeftHitZoneCanvasGroup.alpha = RightHitZoneCanvasGroup.alpha = 0;

        LeftHitZone.gameObject.SetActive(false);
        RightHitZone.gameObject.SetActive(false);

	    // Must run before any SetTimedModeGui or SetHealthGui call, since those iterate this list.
	    _guiMarkers = FindObjectsOfType<GuiMarker>().ToList();

	    // The preloader is created only when InGameData exists; while it shows, the HUD canvas is
	    // disabled and the shared materials are reset to white.
	    if (PreloaderPrefab != null && InGameData.Instance != null)
	    {
	        var preloader = NGUITools.AddChild(NearRoot.gameObject, PreloaderPrefab);
	        _preloader = preloader.GetComponent<MainMenuPreloaderController>();
	        if (_preloader != null)
	        {
	            UnshadeUI();
	            Canvas.enabled = false;
	            // Runs once when the preloader closes: it re-enables the canvas, fires and clears
	            // the OnPreloaderClosed subscribers so each runs once, re-applies the game-mode
	            // tint, resumes sound effects and activates the hit zones.
	            _preloader.OnPreloaderClosed += () =>
	            {
	                Canvas.enabled = true;
	                _preloader = null;

	                if (OnPreloaderClosed != null)
	                {
	                    OnPreloaderClosed();
	                    OnPreloaderClosed = null;
	                }

	                ShadeUI();
                    SoundController.Instance.SuspendEffects = false;

	                LeftHitZone.gameObject.SetActive(true);
	                RightHitZone.gameObject.SetActive(true);
	            };
	        }
	    }

	    // Created inactive under the canvas; ShowWeaponCharges later activates it and starts its
	    // animation.
	    _weaponCharges = NGUITools.AddChild(Canvas.gameObject, WeaponChargesPrefab);
		_weaponChargesWidget = _weaponCharges.GetComponent<WeaponChargesWidget>();
		_weaponCharges.SetActive(false);
	}

	private void Start()
	{
	    // Computes the scales here so they are valid before the first Update uses them.
	    UpdateUIScale();

	    if (ScoreController != null)
	    {
	        ScoreController.Score = 0;
	    }

	    if (FlawlessController != null)
	    {
	        // Restores the multiplier counter to 1, the same value Reset and character death
	        // restore.
	        FlawlessController.Counter = 1;
	    }

	    // Without touch or mouse support the pause button is hidden, leaving the menu button check
	    // in Update as the way to pause.
	    if (!BuildSettings.PlatformInfo.TouchOrMouseSupported)
	    {
	        NGUITools.SetActive(PauseButton, false);
	    }

	    Analytics.LogScreen("Combat Scene");

	    // OnCharacterAnimationSet uses this callback to extend a flawless window whenever a hit
	    // animation starts.
	    Global.Instance.Character.OnSetAnimation += OnCharacterAnimationSet;
	}

    private void OnDestroy()
    {
        // Puts the shared text and image materials back to white so their tint does not outlive
        // this HUD.
        UnshadeUI();

        if (Instance == this)
        {
            Instance = null;
        }
    }

    // Update is called once per frame
    private void Update()
	{
	    UpdateUIScale();

	    // Subscribers added while no preloader exists, or after it closed, are invoked on the next
	    // frame and then cleared, so each still runs exactly once.
	    if (OnPreloaderClosed != null && _preloader == null)
	    {
	        OnPreloaderClosed();
	        OnPreloaderClosed = null;
	    }

        // The menu button toggles pause only while the game is not over; OnGuiTogglePause applies
        // its own further checks.
        if (InputHelper.MenuButtonDown)
	    {
	        var global = Global.Instance;
            if (global != null && !global.IsGameOver)
            {
                OnGuiTogglePause();
            }
	    }

	    UpdateCombatModeTimer();

        // Pins the health grid's vertical position to zero every frame, overriding any vertical
        // movement from other code.
        Vector3 gridPos = HealthGrid.transform.localPosition;
        gridPos.y = 0;
        HealthGrid.transform.localPosition = gridPos;
    }

    private void UpdateUIScale()
    {
        // Example: a canvas scaler with scaleFactor 1 whose RectTransform has localScale.x 0.5
        // gives UnityScale 1 / 0.5 = 2.
        NGUIScale = NearRoot.pixelSizeAdjustment;
        var scale = CanvasScaler.GetComponent<RectTransform>().localScale.x;
        // A zero scale is treated as 1 to avoid dividing by zero.
        UnityScale = CanvasScaler.scaleFactor / (scale == 0 ? 1 : scale);
    }

    private void LateUpdate()
	{
        // Recomputes the highlight state unless a property read already did so this frame; the
        // flag is then set again for the next frame.
        UpdateRangeHighlight();
	    _flawlessDirty = true;
	}

    /// <summary>
    /// Finds the nearest threatening object on each side, runs the per-side flawless timers, picks
    /// arrow textures and colors from active buffs, and shows each range highlight only while its
    /// side has a live target.
    /// </summary>
    private void UpdateRangeHighlight()
    {
        // Without a character it returns before clearing the dirty flag, so the next read tries
        // again.
        if (!_flawlessDirty || Global.Instance.Character == null)
        {
            return;
        }
        _flawlessDirty = false;

        var mainChar = Global.Instance.Character;

        IInteractiveObject leftTarget = null, rightTarget = null;
        // Accepts only enabled enemies, or enemy-team projectiles while the character is not dead,
        // and files each one by the side it is on; a later qualifying object overwrites an earlier
        // one on the same side.
        Action<IInteractiveObject> setTarget = (interactiveObject) =>
        {
            // to avoid highlight when enemy is dying or shot is flying towards dead character
            if ((interactiveObject is Enemy && ((Enemy)interactiveObject).enabled) 
                || (mainChar.CurrentState != Unit.UnitState.Death && interactiveObject as Projectile != null && ((Projectile)interactiveObject).Team == Unit.Team.Enemy))
            {
                if (mainChar.GetOrientationTo(interactiveObject) == UnitBase.Side.Left)
                {
                    leftTarget = interactiveObject;
                }
                else
                {
                    rightTarget = interactiveObject;
                }
            }
        };

        // Checked in order: full hit range, then left chaining targets, then right chaining
        // targets, so the last qualifying object found on each side wins.
        foreach (var target in mainChar.AllInteractiveObjectsInHitFullRange)
        {
            setTarget(target);
        }
        foreach (var target in mainChar.LeftChainingTargets)
        {
            setTarget(target);
        }
        foreach (var target in mainChar.RightChainingTargets)
        {
            setTarget(target);
        }

        // A side is active when its chosen target exists and is not destroyed; the previous
        // targets are tested the same way to detect a side gaining a target.
        var isLeftActive = leftTarget != null && !leftTarget.IsDestroyed;
	    var isRightActive = rightTarget != null && !rightTarget.IsDestroyed;

        var wasLeftActive = _oldLeftTarget != null && !_oldLeftTarget.IsDestroyed;
        var wasRightActive = _oldRightTarget != null && !_oldRightTarget.IsDestroyed;

        var global = Global.Instance;
	    // Both timers run on the character's own DeltaTime, so character time warps shorten or
	    // stretch the flawless window.
	    var dTime = global.Character.DeltaTime;
        _leftFlawlessTimer -= dTime;
        _rightFlawlessTimer -= dTime;
        _flawlessEndedLeft = isLeftActive && _leftFlawlessTimer <= 0;
        _flawlessEndedRight = isRightActive && _rightFlawlessTimer <= 0;

        // While any buff locks input, both timers are held at FlawlessTime. Otherwise a timer
        // restarts only when its side gains a target, so a target that stays in range does not
        // refresh it. Example: FlawlessTime 0.5 and DeltaTime 0.1 give about five recomputations
        // of flawless after a new target appears.
        var lockInput = AbstractBuff.LockInputAny;
        if (lockInput || (isLeftActive && !wasLeftActive))
        {
            _leftFlawlessTimer = global.Character.FlawlessTime;
        }
        if (lockInput || (isRightActive && !wasRightActive))
        {
            _rightFlawlessTimer = global.Character.FlawlessTime;
        }

        // Provisional values; both branches below overwrite them.
        IsLeftFlawlessActive = _leftFlawlessTimer > 0;
        IsRightFlawlessActive = _rightFlawlessTimer > 0;

	    // With a Ki Strikes buff running, both sides are flawless regardless of timers and use the
	    // Ki Strikes colors with the normal arrow texture.
	    var hasKiStrikes = AbstractBuff.ExecutedBuffs.Exists(b => b as KiStrikesBuff != null);
	    if (hasKiStrikes)
	    {
	        LeftHitZoneArrows.texture = RightHitZoneArrows.texture = _profile.NormalArrowsTexture;
	        RightHitZoneArrows.color = LeftHitZoneArrows.color = _profile.KiStrikesArrowsColor;

	        RightRangeHighlight.color = LeftRangeHighlight.color = _profile.KiStrikesHighlightColor;

	        IsLeftFlawlessActive = IsRightFlawlessActive = true;
	    }
	    else
	    {
           
            var weapon = mainChar.CurrentWeapon;
            // Looks for a weapon mastery buff that covers the equipped weapon's type; with no
            // weapon there is none.
            var wmBuff = weapon == null ? null
                : AbstractBuff.AllBuffs.OfType<WeaponMasteryBuff>().FirstOrDefault(b => b.WeaponTypes.Contains(weapon.CurrentType));

            // A projectile weapon with a matching mastery buff makes both sides flawless; the
            // timers only count when there is no weapon or it does not shoot projectiles.
            var isFlawless = weapon != null && weapon.IsShotsProjectiles && wmBuff != null;
            var isFlawlessShown = mainChar.CurrentWeapon == null || !mainChar.CurrentWeapon.IsShotsProjectiles;

            IsLeftFlawlessActive = isFlawless || (_leftFlawlessTimer > 0 && isFlawlessShown);
            IsRightFlawlessActive = isFlawless || (_rightFlawlessTimer > 0 && isFlawlessShown);

            LeftHitZoneArrows.texture = IsLeftFlawlessActive ? _profile.FlawlessArrowsTexture : _profile.NormalArrowsTexture;
            RightHitZoneArrows.texture = IsRightFlawlessActive ? _profile.FlawlessArrowsTexture : _profile.NormalArrowsTexture;

	        LeftHitZoneArrows.color = _profile.NormalLeftArrowsColor;
	        RightHitZoneArrows.color = _profile.NormalRightArrowsColor;

            LeftRangeHighlight.color = _profile.NormalLeftHighlightColor;
            RightRangeHighlight.color = _profile.NormalRightHighlightColor;
	    }

		// force show highlight if tutorial needs it
		if (GameTuturialController.Instance != null)
		{
			// The tutorial can force both highlights on; this changes only highlight visibility,
			// not the flawless flags or textures.
			var highlight = GameTuturialController.Instance.HighlightHitRange;
			isLeftActive |= highlight;
			isRightActive |= highlight;
		}

	    NGUITools.SetActive(LeftRangeHighlight.gameObject, isLeftActive);
        NGUITools.SetActive(RightRangeHighlight.gameObject, isRightActive);

        // Stored after all checks so the next recomputation can detect a side gaining a target.
        _oldLeftTarget = leftTarget;
        _oldRightTarget = rightTarget;
    }

    /// <summary>
    /// Opens both flawless windows at once for the character's full FlawlessTime.
    /// </summary>
    public void SetFlawlessTimer()
    {
        _leftFlawlessTimer = _rightFlawlessTimer = Global.Instance.Character.FlawlessTime;
    }

    private void OnCharacterAnimationSet()
    {
        var character = Global.Instance.Character;
        // Only the start of a hit animation matters; any other animation change leaves the timers
        // alone.
        if (character.CurAnimationState != Unit.MainAnimationState.Hit)
        {
            return;
        }

        var orientation = character.Orientation;
        // A hit extends the window on the side the character faces only while that window is still
        // open; an expired window is not reopened.
        if (_leftFlawlessTimer > 0 && orientation == UnitBase.Side.Left)
        {
            _leftFlawlessTimer = character.FlawlessTime;
        }
        if (_rightFlawlessTimer > 0 && orientation == UnitBase.Side.Right)
        {
            _rightFlawlessTimer = character.FlawlessTime;
        }
    }

    /// <summary>
    /// Caches the combat camera that UpdateHitRange and CreateHitHints project through, so it must
    /// run before either; with no CombatCamera in the scene it keeps the previous camera.
    /// </summary>
    public void GetSceneData()
    {
        var combatCamera = FindObjectOfType<CombatCamera>();
        if (combatCamera == null)
        {
            return;
        }

        _camera = combatCamera.GetComponent<Camera>();
    }

    /// <summary>
    /// Projects the character's position and both range edges to the screen, converts them into
    /// canvas units relative to the screen centre, and sizes, places and fades the two hit-zone
    /// rectangles, sliding them outward by the boss-mode timer.
    /// </summary>
    public void UpdateHitRange()
    {
        var mainChar = Global.Instance.Character;
        var charPos = mainChar.Pos;

        // Half the screen size, subtracted from projected points so that canvas coordinates are
        // measured from the screen centre.
        float pixelScreenWidth = Screen.width / 2.0f;
        float pixelScreenHeight = Screen.height / 2.0f;

        // The bars use the character's start height rather than its current y, so they stay level
        // while the character moves vertically.
        float centerWorldY = Global.Instance.StartCharacterPosition.y + HitRangeOffest;

        Vector3 characterCenterWorldPos = new Vector3(charPos.x, centerWorldY, charPos.z);

        var warmingController = WarmingController.Instance;

        // While warming plays, the full range is scaled by the warming controller's factor;
        // otherwise it is used as is.
        var warming = warmingController.IsWarmingPlaying;
        var scale = warming ? warmingController.HitRangeScale : 1;

        float fullRightHitRage = mainChar.FullRightHitRange * scale;
        float fullLeftHitRange = mainChar.FullLeftHitRange * scale;

        // Example: displayed 2, target 5, speed 100 and deltaTime 0.016 move the range by up to
        // 1.6, giving 3.6 this frame.
        float leftHitRange = Mathf.MoveTowards(_oldLeftHitRange, fullLeftHitRange, HitRangeResizeSpeed * Time.deltaTime);
        float rightHitRange = Mathf.MoveTowards(_oldRightHitRange, fullRightHitRage, HitRangeResizeSpeed * Time.deltaTime);

        _oldLeftHitRange = leftHitRange;
        _oldRightHitRange = rightHitRange;

        Vector3 leftHitRangeWorldPos = new Vector3(charPos.x - leftHitRange, centerWorldY, charPos.z);
        Vector3 rightHitRangeWorldPos = new Vector3(charPos.x + rightHitRange, centerWorldY, charPos.z);
        
        // Projects all three points with the cached camera, so GetSceneData must have found it
        // first.
        var centerScreenPos = _camera.WorldToScreenPoint(characterCenterWorldPos);
        var leftEdgeScreenPos = _camera.WorldToScreenPoint(leftHitRangeWorldPos);
        var rightEdgeScreenPos = _camera.WorldToScreenPoint(rightHitRangeWorldPos);

        // Bar top in canvas units: the character's screen height relative to the centre, scaled
        // and lowered by 35; both bars are 65 units tall.
        float y = UnityScale * (centerScreenPos.y - pixelScreenHeight) - 35.0f;

        Rect left, right;

        // In the expanded case both widths run from the character to the right screen edge, less
        // 10. Otherwise they are the projected left and right range lengths. Example: screen width
        // 1280, centre x 640, left edge x 440 and UnityScale 1 give left x = 0 - 10 = -10 and
        // width 200 - 10 = 190.
        if (ExpandHitRange)
        {
            left = new Rect(UnityScale * (centerScreenPos.x - pixelScreenWidth) - 10, y,
                UnityScale * (Screen.width - centerScreenPos.x) - 10, 65f);

            right = new Rect(UnityScale * (centerScreenPos.x - pixelScreenWidth) + 10, y,
                UnityScale * ((Screen.width - centerScreenPos.x)) - 10, 65f);
        }
        else
        {
            float leftEdge = centerScreenPos.x - leftEdgeScreenPos.x;
            float rightEdge = rightEdgeScreenPos.x - centerScreenPos.x;

            left = new Rect(UnityScale * (centerScreenPos.x - pixelScreenWidth) - 10, y,
                UnityScale * (leftEdge) - 10, 65f);

            right = new Rect(UnityScale * (centerScreenPos.x - pixelScreenWidth) + 10, y,
                UnityScale * (rightEdge) - 10, 65f);
        }

        if (!mainChar.IsDead && Mathf.Approximately(LeftHitZoneCanvasGroup.alpha, 0))
        {
            RightHitZoneCanvasGroup.alpha = LeftHitZoneCanvasGroup.alpha = 1;
        }

        // Both zones share one alpha: they are hidden together when the global flag asks or when
        // either width drops below 6 units.
        RightHitZoneCanvasGroup.alpha = LeftHitZoneCanvasGroup.alpha = Global.Instance.HideHitRange 
            || left.width < 6f || right.width < 6f? 0 : 1;

        // Slide offset equals the fraction of HideShowHitRangeDuration elapsed times 1.3 scaled
        // half-screens plus the bar height. Example: half elapsed, UnityScale 1 and a 640-pixel
        // half width give 0.5 × (832 + 65) = 448.5.
        var speed = _combatModeTimer / _profile.HideShowHitRangeDuration * (UnityScale * pixelScreenWidth * 1.3f + 65f);

        // The left zone is mirrored horizontally so it extends leftward from its anchor point; the
        // slide moves the left zone left and the right zone right.
        LeftHitZone.localScale = new Vector3(-1, 1, 1);
        LeftHitZone.localPosition = new Vector2(left.x - speed, left.y);
        LeftHitZone.sizeDelta = new Vector2(left.width, left.height);

        RightHitZone.localPosition = new Vector2(right.x + speed, right.y);
        RightHitZone.sizeDelta = new Vector2(right.width, right.height);
    }

    /// <summary>
    /// Sets the value first, then plays the increase animation and the score tween group.
    /// </summary>
    public void SetScore(int score)
    {
        ScoreController.Score = score;
        ScoreController.PlayIncreaseAnimation();

        TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.Score);
    }

    public void SetCounter(int counter)
    {
        // Negative counts display as 0.
        counter = Mathf.Max(0, counter);

        var text = counter.ToString();
        EnemyCounter.text = text;

        TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.EnemyCounter);
    }
    
    /// <summary>
    /// Sizes the health grid cells from the enclosing widget's width and the character's MaxHealth,
    /// places the first cell at the left edge, and destroys existing pips so UpdateHealthCoroutine
    /// can rebuild them.
    /// </summary>
    public void InitHealthBar()
    {
        var widget = NGUITools.FindInParents<UIWidget>(HealthGrid.gameObject);
        // Example: width 300 and MaxHealth 5 give gray width 300 - 10 = 290 and cell width 290 / 5
        // + 2 = 60.
        var grayWidth = widget.width - 2 * Global.Instance.Character.MaxHealth;
        HealthGrid.cellWidth = grayWidth / Global.Instance.Character.MaxHealth + 2;
        // Centres the first cell half a cell in from the widget's left edge plus one: 60 / 2 - 150
        // + 1 = -119 for the example above.
        HealthGrid.transform.localPosition = new Vector3(HealthGrid.cellWidth / 2 - widget.width / 2 + 1, 0, 0);
                                

        var children = HealthGrid.GetChildList();

        for (var i = 0; i < children.Count; ++i)
        {
            NGUITools.Destroy(children[i].gameObject);
        }

        _isHealthInited = true;
    }

    public void UpdateCharacterHealth()
    {
        StartCoroutine(UpdateHealthCoroutine());
    }

    /// <summary>
    /// Waits one frame and then adds or removes pips until their count equals the character's
    /// health; it does nothing before InitHealthBar has run.
    /// </summary>
    private IEnumerator UpdateHealthCoroutine()
    {
        yield return null;

        if (!_isHealthInited)
        {
            yield break;
        }

        var curHealth = Global.Instance.Character.Health;
        var children = HealthGrid.GetChildList();
        // The pip count is the health currently shown.
        var health = children.Count;

        if (health == curHealth)
        {
            yield break;
        }

        var pos = HealthGrid.transform.localPosition;
        pos.y = 0;
        HealthGrid.transform.localPosition = pos;

        if (health < curHealth)
        {       
            // Missing pips are added with index names and widths truncated to the grid cell width,
            // then the grid is repositioned.
            for (var i = health; i < curHealth; ++i)
            {
                var hp = NGUITools.AddChild(HealthGrid.gameObject, HealthSpritePrefab);
                hp.name = i.ToString();

                var sprite = hp.GetComponent<UISprite>();
                sprite.width = (int)HealthGrid.cellWidth;
            }

            HealthGrid.Reposition();
        }
        else
        {
            // Extra pips are removed from the end. Example: five pips and health 3 remove indices
            // 4 and 3, each playing its tweens before being destroyed.
            for (var i = children.Count - 1; i >= curHealth && i >= 0; --i)
            {
                var animationComponents = children[i].GetComponents<UITweener>();

                foreach (var tweener in animationComponents)
                {
                    tweener.PlayForward();
                }

                StartCoroutine(DestroyHealthPiece(children[i].gameObject));
            }           
        }
    }

    /// <summary>
    /// Moves a removed pip under NearRoot at once, so it no longer counts as a grid child, then
    /// destroys it after two seconds, leaving time for its tweens.
    /// </summary>
    private IEnumerator DestroyHealthPiece(GameObject obj)
    {
        obj.transform.parent = NearRoot.transform;
        NGUITools.MarkParentAsChanged(obj);
        
        yield return new WaitForSeconds(2f);

        NGUITools.Destroy(obj);
    }

    /// <summary>
    /// Takes a hint from the object pool under the canvas and binds it to the scene object through
    /// the cached camera.
    /// </summary>
    public void CreateHitHints([NotNull] ISceneObject sceneObject)
    {
        var hint = ObjectPool.GetObject<EnemyHitHint>(Canvas.transform, EnemyHitHint);
        var hitHint = hint.GetComponent<EnemyHitHint>();

        var pos = hitHint.transform.localPosition;
        // Parks the hint far to the right before Init sets its position.
        pos.x = 100000.0f;

        hitHint.transform.localPosition = pos;
        hitHint.Init(sceneObject, _camera);
    }

	/// <summary>
	/// Returns null when the chosen prefab reference is null. Orientations other than Left and
	/// Right use the top bubble, and the bubble is parented to guiParent when given, otherwise to
	/// NearRoot.
	/// </summary>
	public TutorialBubble CreateTutorialBubble(Transform sceneObject, TutorialBubble.ArrowOrientation side, string message, UIWidget guiParent = null)
	{
		PrefabWeakReference prefab = TutorialBubbleTop;

		switch (side)
		{
			case TutorialBubble.ArrowOrientation.Top:
			case TutorialBubble.ArrowOrientation.Bottom:
				prefab = TutorialBubbleTop;
				break;
			case TutorialBubble.ArrowOrientation.Left:
				prefab = TutorialBossLeftBubble;
				break;
			case TutorialBubble.ArrowOrientation.Right:
				prefab = TutorialBossRightBubble;
				break;
		}
		
		if (prefab == null)
		{
			return null;
		}

		// AddChild resets the local transform, so the next line restores the prefab's authored
		// position.
		GameObject bubble = NGUITools.AddChild(guiParent == null ? NearRoot.gameObject : guiParent.gameObject, prefab);
		bubble.transform.localPosition = prefab.Prefab.transform.localPosition;

		TutorialBubble script = bubble.GetComponent<TutorialBubble>();
		script.CurrentArrowOrientation = side;

		if (sceneObject != null)
		{
			script.SetParent(sceneObject);
		}

		script.SetMessage(message);

		return script;
	}

	public TutorialGuiNote CreateTutorialGuiNote()
	{
		if (TutorialNote == null)
		{
			return null;
		}

		GameObject bubble = NGUITools.AddChild(NearRoot.gameObject, TutorialNote);
		bubble.transform.localPosition = TutorialNote.Prefab.transform.localPosition;

		return bubble.GetComponent<TutorialGuiNote>();
	}

	/// <summary>
	/// Places the finger 430 units left or right of the dynamic panel's centre; any other side
	/// keeps the position AddChild gives it.
	/// </summary>
	public GameObject CreateTutorialFinger(UnitBase.Side side)
	{
		if (TutorialFinger == null)
		{
			return null;
		}

		GameObject finger = NGUITools.AddChild(DynamicPanel.gameObject, TutorialFinger);

		UIWidget widget = finger.GetComponent<UIWidget>();

		switch (side)
		{
			case UnitBase.Side.Left:
				widget.transform.localPosition = new Vector3(-430, 0, 0);
				break;
			case UnitBase.Side.Right:
				widget.transform.localPosition = new Vector3(430, 0, 0);
				break;
		}

		return finger;
	}

	/// <summary>
	/// Copies the left hit zone's local y into the note's position, so the note lines up with the
	/// bars only after UpdateHitRange has placed them.
	/// </summary>
	public GameObject CreateTutorialHitRangeNote()
	{
		if (TutorialHitRangeNote == null)
			{
				return null;
			}
			
			var note = NGUITools.AddChild(NearRoot.gameObject, TutorialHitRangeNote);
			var localNetePosition = TutorialHitRangeNote.Prefab.transform.localPosition;
			localNetePosition.y = LeftHitZone.transform.localPosition.y;
			note.transform.localPosition = localNetePosition;
			
			return note;
	}
	
	/// <summary>
	/// Moves the timer by scaled deltaTime toward the current mode's end and stops once it is
	/// there. Example: a 0.5-second duration reaches its end in about 31 frames at 60 fps.
	/// </summary>
	private void UpdateCombatModeTimer()
	{
	    switch (_combatMode)
	    {
	        case CombatMode.BossMode:
                if (_combatModeTimer >= _profile.HideShowHitRangeDuration)
                {
                    return;
                }

                _combatModeTimer += Time.deltaTime;
	            break;
            case CombatMode.CombatMode:
                if (_combatModeTimer <= 0)
                {
                    return;
                }

                _combatModeTimer -= Time.deltaTime;
                break;
	    }

        // The clamp stops the last step from overshooting either end.
        _combatModeTimer = Mathf.Clamp(_combatModeTimer, 0, _profile.HideShowHitRangeDuration);
	}

    /// <summary>
    /// Loads the current level's LevelInfo by name from Resources and hands it with the close
    /// callback to the booster selection dialog.
    /// </summary>
    public void ShowBoosterSelectionDialog(Action<bool> closeCallback)
    {
        var dialog = NGUITools.AddChild(NearRoot.gameObject, BoosterSelectorPrefab);
        var boosterSelectionDialog = dialog.GetComponent<UIBoosterSelectionDialog>();

        boosterSelectionDialog.Init(Resources.Load<LevelInfo>("DesignData/LevelInfos/" + Global.Instance.CurrentLevel.name), closeCallback);
    }

	/// <summary>
	/// Rebuilds the health bar, leaves boss mode if active, shows the canvas, resets score and
	/// multiplier, re-tints the UI, removes any death popup and hides the cursor.
	/// </summary>
	public void Reset()
	{
        // InitHealthBar clears the pips before UpdateCharacterHealth refills them a frame later.
        InitHealthBar();
	    UpdateCharacterHealth();
        StopBossFight();

	    Canvas.gameObject.SetActive(true);

	    if (ScoreController != null)
	    {
	        ScoreController.Score = 0;
	    }
	    if (FlawlessController != null)
	    {
	        FlawlessController.Percent = 0.0f;
	        FlawlessController.Counter = 1;
	    }
	    
	    ShadeUI();

	    if (_characterKilledPopup != null)
	    {
	        NGUITools.Destroy(_characterKilledPopup);
	    }

        GUIMouseCursor.Hide = true;
	}

    /// <summary>
    /// Replaces the enemy counter with the boss health bar and hides the skill slots.
    /// </summary>
    public void ShowBossGui()
    {
        if (EnemyCounter != null)
        {
            var counter = EnemyCounter.transform.parent.gameObject;
            counter.SetActive(false);
        }
        if (BossRedHealth != null)
        {
            var bossHp = BossRedHealth.transform.parent.gameObject;
            bossHp.SetActive(true);
            // The bar's full width and right anchor are captured only the first time, while it is
            // still at full size.
            if (!_bossGuiInitialized)
            {
                _bossHealthStartWidth = BossRedHealth.width;
                _bossHealthStartRightAnchor = BossRedHealth.rightAnchor.absolute;
                _bossGuiInitialized = true;
            }
        }

        HideSkills();
    }

    /// <summary>
    /// Shows the enemy counter again and hides the boss bar; it does not re-show skills.
    /// </summary>
    public void HideBossGui()
    {
        if (EnemyCounter != null)
        {
            var counter = EnemyCounter.transform.parent.gameObject;
            counter.SetActive(true);
        }
        if (BossRedHealth != null)
        {
            var bossHp = BossRedHealth.transform.parent.gameObject;
            bossHp.SetActive(false);
            if (!_bossGuiInitialized)
            {
                _bossHealthStartWidth = BossRedHealth.width;
                _bossHealthStartRightAnchor = BossRedHealth.rightAnchor.absolute;
                _bossGuiInitialized = true;
            }
        }
    }

    public void HideSkills()
    {
        if (SkillsGrid != null)
        {
            NGUITools.SetActive(SkillsGrid.gameObject, false);
        }
    }

    public void ShowSkills()
    {
        if (SkillsGrid != null)
        {
            NGUITools.SetActive(SkillsGrid.gameObject, true);
        }
    }

    /// <summary>
    /// Turning on activates every collected marker; turning off deactivates only TimeLeft markers.
    /// </summary>
    public void SetTimedModeGui(bool on)
    {
        if (on)
        {
            foreach (var guiMarker in _guiMarkers)
            {
                guiMarker.SetActiveIfAllowed(true);
            }
        }
        else
        {
            foreach (var guiMarker in _guiMarkers)
            {
                if (guiMarker.CurrentMarkerType != GuiMarker.MarkerType.TimeLeft)
                {
                    continue;
                }

                guiMarker.SetActiveIfAllowed(false);
            }
        }
    }

    public void SetHealthGui(bool on)
    {
        foreach (var guiMarker in _guiMarkers)
        {
            if (guiMarker.CurrentMarkerType != GuiMarker.MarkerType.Health)
            {
                continue;
            }

            guiMarker.SetActiveIfAllowed(on);
        }
    }

    /// <summary>
    /// Maps health linearly so 0 corresponds to the bar's minimum width and 1 to its full width,
    /// then moves the right anchor inward by the missing part.
    /// </summary>
    public void SetBossHealth(float percent)
    {
        // The bar is hidden once health is essentially zero.
        NGUITools.SetActive(BossRedHealth.gameObject, percent > 0.0001f);

        // Minimum width as a fraction of the full width. Example: minWidth 20 and start width 200
        // give 0.1.
        float extraPercent = BossRedHealth.minWidth / _bossHealthStartWidth;

        percent = Mathf.Clamp01(percent);
        // With the example, health 0.5 becomes 0.5 + 0.1 × 0.5 = 0.55, and the anchor moves in by
        // (int)(0.45 × 200) = 90.
        percent = Mathf.Clamp01(percent + extraPercent * (1f - percent));

        if (percent * _bossHealthStartWidth < BossRedHealth.minWidth)
        {
            percent = extraPercent;
        }

        BossRedHealth.rightAnchor.absolute = _bossHealthStartRightAnchor - (int)((1- percent) * (_bossHealthStartWidth));
    }

    public void OnGuiGotoMainMenu()
    {
        Global.Instance.LoadMainMenu();
    }

    /// <summary>
    /// Resets the pause-screen state before tearing down dialogs, restores the hidden HUD, restarts
    /// unpaused and shows the pause button.
    /// </summary>
    public void OnGuiRestartLevel()
    {
        OnGuiResumeGame();
        HideDialogs ();
        ShowObjects ();
        Global.Instance.RestartLevel(false);
		Global.Instance.SetPause(false);
        PauseButton.SetActive(true);

        // Only this restart path notifies achievements of a broken and restarted level;
        // OnGuiInstantRestartLevel does not.
        AchievementController.Instance.OnBreakLevelAndRestart();
    }

    public void OnGuiInstantRestartLevel()
    {
        HideDialogs();
        ShowObjects();
        Global.Instance.RestartLevel(false);
        Global.Instance.SetPause(false);
        PauseButton.SetActive(true);
    }

    /// <summary>
    /// Returns null on platforms without in-app purchases. The shop instance is kept so
    /// OnApplicationPause will not auto-pause while it exists.
    /// </summary>
    [CanBeNull]
    public MainShopDialog OnGuiShowMainShop()
    {
        if (!BuildSettings.PlatformInfo.IAPSupported)
        {
            return null;
        }

        _mainShopInstance = NGUITools.AddChild(NearRoot.gameObject, HealthShopPrefab);
        return _mainShopInstance.GetComponent<MainShopDialog>();
    }

    /// <summary>
    /// Marks the pause screen as resuming; the HUD itself is restored later, in
    /// OnPauseScreenFadeDone.
    /// </summary>
    void OnGuiResumeGame()
    {
        _isResuming = true;

        PauseButtonSprite.spriteName = "Pause";
		GUIMouseCursor.Hide = true;

		TweenerStateManager.Instance.SetState(_combatMode == CombatMode.CombatMode 
			? TweenerStateManager.GUIState.Combat 
			: TweenerStateManager.GUIState.SubbossFight);
    }

    public void OnGuiToggleSound()
    {
    }

    public void OnGuiToggleMusic()
    {
    }

    /// <summary>
    /// Flips the game pause. Pausing shows the pause screen after an ad, quiets music, removes the
    /// tint and hides the canvas; resuming reverses these.
    /// </summary>
    public void OnGuiTogglePause()
    {
        // Pause cannot toggle while a fail, level-complete or leave dialog exists.
        if (_failDialogInstance != null || _levelCompleteDialogInstance != null || _leaveDialog != null)
        {
            return;
        }

        var global = Global.Instance;
        // After the game ends or the character dies the game cannot be paused, but an existing
        // pause can still be lifted.
        if (!global.GamePause && (global.IsGameOver || global.IsLevelComplete || global.IsCompleteLevelCalled
            || global.Character.IsDead))
        {
            return;
        }
        
        global.PausePlay();

        // The pause button is visible only while the game runs.
        PauseButton.SetActive(!global.GamePause);
        if (global.GamePause)
        {
			ShowPauseScreen(true);
			SoundController.Instance.QuietMusic = true;
		    UnshadeUI();

		    Canvas.gameObject.SetActive(false);
        }
        else
        {
            Canvas.gameObject.SetActive(true);
            OnGuiResumeGame();
            SoundController.Instance.QuietMusic = false;
            ShadeUI();
        }
        // Collects garbage and unloads unused assets after every toggle.
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    public void ShadeUI()
    {
        var gameModeController = GameModeController.Instance;
        var currentGameMode = gameModeController.CurrentGameMode;
        // Tints both shared materials with the current game mode's UI tint, or white when no mode
        // is set.
        var tint = gameModeController.CurrentGameMode == null ? Color.white : gameModeController.CurrentGameMode.UITint;

        CanvasTextMaterial.color = tint;
        CanvasImageMaterial.color = tint;
    }

    public void UnshadeUI()
    {
        CanvasTextMaterial.color = Color.white;
        CanvasImageMaterial.color = Color.white;
    }

    /// <summary>
    /// Pauses the game, shows the cursor, closes dialogs, hides the HUD and shows the play icon
    /// before creating the pause screen.
    /// </summary>
    public void ShowPauseScreen(bool showBanner = false)
    {
        _isResuming = false;

        if (PauseScreen == null)
        {
            return;
        }

		Global.Instance.SetPause(true);
		GUIMouseCursor.Hide = false;
		HideDialogs();
		HideObjects();

        PauseButtonSprite.spriteName = "Play";

        Action showCall = () =>
        {
            _pauseScreenInstance = NGUITools.AddChild (NearRoot.gameObject, PauseScreen);
            TweenerStateManager.Instance.SetState(TweenerStateManager.GUIState.Pause);
        };

        // With a banner, the pause screen is created in the ad callback, so it appears only when
        // AdController invokes that callback.
        if (showBanner)
        {
            AdController.ShowAd(false, showCall);
        }
        else
        {
            showCall();
        }
    }

    /// <summary>
    /// Turning critical death on hides every child of the three roots except the stats, camera and
    /// cursor objects under NearRoot; turning it off shows them all again.
    /// </summary>
    public void SetCriticalDeathUI(bool on)
    {
        foreach (Transform t in FarRoot.transform)
        {
            NGUITools.SetActive(t.gameObject, !on);
        }

        foreach (Transform t in NearRoot.transform)
        {
            if (t.name != "PlayerStatsContainer" && t.name != "Camera" && t.name != "CursorPanel")
            {
                NGUITools.SetActive(t.gameObject, !on);
            }
        }

        foreach (Transform t in Canvas.transform)
        {
            NGUITools.SetActive(t.gameObject, !on);
        }
    }

    /// <summary>
    /// Appends eligible children of FarRoot, NearRoot and Canvas to the hidden list without
    /// clearing it, then deactivates them. GuiMarker objects go through their own activation rule.
    /// </summary>
    private void HideObjects()
    {
        foreach (Transform child in FarRoot.transform)
        {
            // Cameras are always skipped, and HUD-tweened objects stay visible unless a warming
            // GUI exists or a boss fight is running.
            if (child.GetComponent<Camera>() != null 
				|| (_warmingGameObject == null && _combatMode != CombatMode.BossMode && child.GetComponents<UITweener>().Any(tw => tw.tweenGroup == (int)TweenerStateManager.TweenGroup.Hud)))
            {
                continue;
            }

            _hiddenGameObjects.Add(child.gameObject);
        }

	    foreach (Transform child in NearRoot.transform)
        {
	        if (child.GetComponent<Camera>() != null 
	            || child.gameObject.name == "PauseButton" 
	            || child.gameObject.name == "CursorPanel" 
	            || child.gameObject.name == "CharacterDeathPopup(Clone)"
	            || child.gameObject.name == "Preloader(Clone)"
	            || child.gameObject.name == "so_tag"
                || child.gameObject.name == "PlayerStatsContainer"
	            || (_warmingGameObject == null && _combatMode != CombatMode.BossMode && child.GetComponents<UITweener>().Any(tw => tw.tweenGroup == (int)TweenerStateManager.TweenGroup.Hud)))
	        {
	            continue;
	        }

	        _hiddenGameObjects.Add(child.gameObject);
	    }

		foreach (Transform child in Canvas.transform)
		{
			if (
				child.GetComponent<Camera>() != null
				|| child.gameObject.name == "PauseButton"
				|| child.gameObject.name == "CursorPanel"
				|| child.gameObject.name == "CharacterDeathPopup(Clone)"
				|| child.gameObject.name == "PlayerStatsContainer"
				|| (_warmingGameObject == null && _combatMode != CombatMode.BossMode && child.GetComponents<UITweener>().Any(tw => tw.tweenGroup == (int)TweenerStateManager.TweenGroup.Hud)))
			{
				continue;
			}

			_hiddenGameObjects.Add(child.gameObject);
		}

        // Objects destroyed since they were listed compare equal to null and are skipped.
        foreach (var obj in _hiddenGameObjects)
        {
            if (obj == null)
            {
                continue;
            }

            var marker = obj.GetComponent<GuiMarker>();
            if (marker != null)
            {
                marker.SetActiveIfAllowed(false);
            }
            else
            {
                obj.SetActive(false);
            }
        }

        UnshadeUI();
    }

    /// <summary>
    /// Reactivates everything in the hidden list, repositions any grid among them, clears the list,
    /// re-applies the tint and closes dialogs.
    /// </summary>
    private void ShowObjects()
    {
        foreach (var obj in _hiddenGameObjects)
        {
            if (obj == null)
            {
                continue;
            }

            var marker = obj.GetComponent<GuiMarker>();
            if (marker != null)
            {
                marker.SetActiveIfAllowed(true);
            }
            else
            {
                obj.SetActive(true);
            }

            var grid = obj.GetComponent<UIGrid>();
            if (grid != null)
            {
                grid.Reposition();
            }
        }

        _hiddenGameObjects.Clear();
        ShadeUI();
        HideDialogs();
    }

    /// <summary>
    /// Only currently active objects are recorded, so ShowObjects never activates something that
    /// was already inactive.
    /// </summary>
    public void HideObject(GameObject obj)
    {
        if (obj == null || !NGUITools.GetActive(obj))
        {
            return;
        }

        NGUITools.SetActive(obj, false);

        _hiddenGameObjects.Add(obj);
    }

    /// <summary>
    /// Runs once the pause screen's fade ends; it restores the HUD and unpauses only while
    /// resuming, not while the screen is fading in.
    /// </summary>
    public void OnPauseScreenFadeDone()
    {
        if (!_isResuming)
            return;

        HideDialogs ();
        ShowObjects ();
		Global.Instance.SetPause(false);
    }

    /// <summary>
    /// Tutorial play gets the leave-tutorial popup, and survival mode gets a confirmation popup
    /// that leads to the main menu; otherwise the HUD is hidden and a leave dialog of the main-menu
    /// type is created.
    /// </summary>
    public void ShowGotoMainMenuDialog()
    {
		if (GameTuturialController.Instance != null)
		{
			ShowLeaveTutorialDialog();
			return;
		}

		if (Global.Instance.IsSurvival)
		{
			ZentaRia.Utility.DialogUtility.ShowPopup("quit_survival_popup", OnGuiGotoMainMenu);
			return;
		}

        if (LeaveDialog == null)
        {
            return;
        }

        HideDialogs(false);
        HideObjects();

        _leaveDialog = NGUITools.AddChild(NearRoot.gameObject, LeaveDialog);
        var leaveDialog  = _leaveDialog.GetComponent<LeaveDialogController>();
        if (leaveDialog != null)
        {
            leaveDialog.Init(LeaveDialogController.DialogType.GoToMainMenu);
        }
    }

    public void ShowRestartLevelDialog()
    {
        if (GameTuturialController.Instance != null)
        {
            OnGuiRestartLevel();
            return;
        }

        // In survival mode a restart is confirmed by a popup that flags the arena dialog to open
        // on load and returns to the main menu.
        if (Global.Instance.IsSurvival)
        {
            ZentaRia.Utility.DialogUtility.ShowPopup("restart_survival_popup", () =>
            {
                MainMenuController.ShowArenaDialogAtLoad = true;  
                OnGuiGotoMainMenu();
            });

            return;
        }

        if (LeaveDialog == null)
        {
            return;
        }

        HideDialogs(false);
        HideObjects();

        _leaveDialog = NGUITools.AddChild(NearRoot.gameObject, LeaveDialog);
        var leaveDialog = _leaveDialog.GetComponent<LeaveDialogController>();
        if (leaveDialog != null )
        {
            leaveDialog.Init(LeaveDialogController.DialogType.Restart);
        }
    }

    public void HideLeaveDialog()
    {
        if (_leaveDialog == null)
        {
            return;
        }
        // ShowPauseScreen's HideDialogs call destroys the leave dialog and puts the pause screen
        // back.
        ShowPauseScreen(false);
    }

    /// <summary>
    /// Returns null when the tutorial fail popup is shown instead or a resurrection dialog already
    /// exists, so callers must check the result.
    /// </summary>
    [CanBeNull]
    public ResurrectionDialog ShowResurrectionDialog()
    {
        if (GameTuturialController.Instance != null && InGameData.Instance != null)
        {
            ShowTutorialFailDialog();
            return null;
        }


        if (_resurrectionDialogInstance != null)
        {
            return null;
        }

        GUIMouseCursor.Hide = false;

        HideDialogs();
        HideObjects();

        UnshadeUI();
        SoundController.Instance.QuietMusic = true;

        // The HUD canvas stays hidden until HideResurrectionDialog shows it again.
        Canvas.gameObject.SetActive(false);

        _resurrectionDialogInstance = NGUITools.AddChild(NearRoot.gameObject, ResurrectionDialogPrefab);
        return _resurrectionDialogInstance.GetComponent<ResurrectionDialog>();
    }

    /// <summary>
    /// Destroys the dialog, restores the hidden HUD, music and canvas, and returns the tweeners to
    /// the combat state.
    /// </summary>
    public void HideResurrectionDialog()
    {
        if (_resurrectionDialogInstance == null)
        {
            return;
        }

        Destroy(_resurrectionDialogInstance);
        _resurrectionDialogInstance = null;

        ShowObjects();
        SoundController.Instance.QuietMusic = false;
        Canvas.gameObject.SetActive(true);
		TweenerStateManager.Instance.SetState(TweenerStateManager.GUIState.Combat);
    }

    /// <summary>
    /// Hides the HUD and quiets music, then chooses what to show: the arena results dialog while a
    /// survival controller exists, otherwise the fail dialog, preceded either by a special-offer
    /// dialog or by an ad.
    /// </summary>
    public void ShowFailDialog()
    {
        if (GameTuturialController.Instance != null && InGameData.Instance != null)
        {
            ShowTutorialFailDialog();
            return;
        }

        if (_failDialogInstance != null)
        {
            return;
        }

        HideDialogs();
        HideObjects();

        Canvas.gameObject.SetActive(false);
		TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.Hud, true);
		UnshadeUI();

        SoundController.Instance.QuietMusic = true;

        if (SurvivalController.Instance == null)
        {
            // Tries the no-lives pack offer first and the other offer only if that one was not
            // shown.
            var noLivesPackCreated = SpecialOfferController.Instance.TryShowNoLivesPackDialog(NearRoot.gameObject) != null;
            if (!noLivesPackCreated)
            {
                noLivesPackCreated = SpecialOfferController.Instance.TryShowPatheticDialog(NearRoot.gameObject) != null;
            }

            // With no offer shown, the fail dialog is created in the ad callback and its field
            // stays null until then.
            if (!noLivesPackCreated)
            {
                AdController.ShowAd(false, () =>
                {
                    _failDialogInstance = NGUITools.AddChild(NearRoot.gameObject, FailDialog);
                });
            }
            else
            {
                // When an offer is shown, the fail dialog is created at once with no ad.
                _failDialogInstance = NGUITools.AddChild(NearRoot.gameObject, FailDialog);
            }
        }
        else
        {
            _failDialogInstance = NGUITools.AddChild(NearRoot.gameObject, ArenaResultsPrefab);
        }

		GUIMouseCursor.Hide = false;
	}

	/// <summary>
	/// Offers a choice between restarting the level and loading the main menu.
	/// </summary>
	public void ShowTutorialFailDialog()
	{
		HideDialogs();
		HideObjects();

		DialogUtility.ShowPopup("teach_tutorial_failed",
            new Action(OnGuiRestartLevel), new Action(() =>
                                                            {
                                                                Global.Instance.LoadMainMenu();
                                                            }), PopupController.PopupType.Info);
	}

	public void ShowTutorialCompleteDialog()
	{
		HideDialogs();
		HideObjects();
        DialogUtility.ShowPopup("teach_tutorial_complete",
            new Action(OnGuiGotoMainMenu), new Action(() =>
            {
                Global.Instance.LoadMainMenu();
            }), PopupController.PopupType.Info, false);
	}

	public void ShowLeaveTutorialDialog()
	{
        HideDialogs();
        HideObjects();

        DialogUtility.ShowPopup("teach_tutorial_leave",
            new Action(OnGuiGotoMainMenu), new Action(() =>
            {
                Instance.ShowPauseScreen(false);
            }), PopupController.PopupType.Info);
    }

    /// <summary>
    /// Hides the canvas first, so it is hidden even on the tutorial path and when a level-complete
    /// dialog already exists.
    /// </summary>
    public void ShowLevelCompeteDialog()
    {
        Canvas.gameObject.SetActive(false);

	    if (GameTuturialController.Instance != null && InGameData.Instance != null)
	    {
			ShowTutorialCompleteDialog();
		    return;
	    }

        if (LevelCompleteDialog == null || _levelCompleteDialogInstance != null)
        {
            return;
        }

        HideDialogs();
        HideObjects();	

        _levelCompleteDialogInstance = NGUITools.AddChild(NearRoot.gameObject, LevelCompleteDialog);
		
		GUIMouseCursor.Hide = false;
        UnshadeUI();
        SoundController.Instance.QuietMusic = true;
    }

    /// <summary>
    /// Destroys every tracked dialog that exists and nulls each field, so the existence checks
    /// elsewhere see them as gone.
    /// </summary>
    public void HideDialogs(bool unpauseMusic = true)
    {
        if (_pauseScreenInstance != null)
        {
            NGUITools.Destroy(_pauseScreenInstance);
        }

        if (_failDialogInstance != null)
        {
            NGUITools.Destroy(_failDialogInstance);
        }

        if (_levelCompleteDialogInstance != null)
        {
            NGUITools.Destroy(_levelCompleteDialogInstance);
        }

        if (_leaveDialog != null)
        {
            NGUITools.Destroy(_leaveDialog);
        }

        if (_resurrectionDialogInstance != null)
        {
            NGUITools.Destroy(_resurrectionDialogInstance);
        }

        _pauseScreenInstance = null;
        _failDialogInstance = null;
        _levelCompleteDialogInstance = null;
        _leaveDialog = null;
        _resurrectionDialogInstance = null;
    }

    /// <summary>
    /// Removes every occurrence, since HideObjects can list the same object more than once.
    /// </summary>
    public void RemoveFromHiden(GameObject go)
    {
        _hiddenGameObjects.RemoveAll(x => x == go);
    }

    /// <summary>
    /// Does nothing for a repeated value. Before scripts are prewarmed the value changes with no
    /// animation; otherwise a value above 1 plays the increase animation and any other value plays
    /// the drop animation.
    /// </summary>
    public void SetScoreMultiplier(int value, string messageKey, bool showIncreasingAnimation)
    {
        if (FlawlessController == null || value == FlawlessController.Counter)
        {
            return;
        }

        if (!Global.IsScriptsPrewarmed)
        {
            showIncreasingAnimation = false;
        }

        if (showIncreasingAnimation)
        {
            if (value > 1)
            {
                FlawlessController.PlayCounterIncreaseAnimation(messageKey);
            }
            else
            {
                FlawlessController.PlayDropAnimation();
            }         
        }

        FlawlessController.Counter = value;

        if (showIncreasingAnimation)
        {
            TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.FlawlessCounterIncrease);
        }
    }

    /// <summary>
    /// Values approximately equal to the current fill are ignored, and only a rise plays the
    /// increase animation.
    /// </summary>
    public void SetFlawlessCounterFillPercent(float percent)
    {
        if (FlawlessController == null || Mathf.Approximately(percent, FlawlessController.Percent))
        {
           return; 
        }

        if (percent > FlawlessController.Percent)
        {
            FlawlessController.PlayPercentIncreaseAnimation();
        }

        FlawlessController.Percent = percent;
    }

    /// <summary>
    /// Rebuilds the skill grid with one slot per skill and empty slots for the rest of
    /// availableSkillSlots. Each skill gets a SkillGUI bound to its icon, and slots are sorted into
    /// the order of the skills list.
    /// </summary>
    public void InitSkills(List<Skill> skills, int availableSkillSlots)
    {
        if (SkillsGrid == null)
        {
            return;
        }

        var children = SkillsGrid.GetChildList();

        for (var i = 0; i < children.Count; ++i)
        {
            NGUITools.Destroy(children[i].gameObject);
        }

        foreach (var skill in skills)
        {
            var container = NGUITools.AddChild(SkillsGrid.gameObject, SkillSlotPrefab);
            container.name = "_" + skill.SkillName + "_container";

            var icon = container.transform.FindChild("Image").GetComponent<UI2DSprite>();
            var background = container.transform.FindChild("Background").GetComponent<UI2DSprite>();
            icon.sprite2D = background.sprite2D = skill.SkillProfile.IconSprite;

            var gui = new SkillGUI(icon);
            skill.SetSkillGui(gui);
        }

        // Example: two skills with four available slots add two empty slots; with more skills than
        // slots none are added.
        for (int i = 0; i < availableSkillSlots - skills.Count; i++)
        {
			var empty_skill = NGUITools.AddChild(SkillsGrid.gameObject, EmptySkillSlotPrefab);
        }

        // A slot's sort index is the position of the skill whose icon sprite matches the slot's
        // Image child. Slots without a match, such as empty ones, get 100 and sort after all
        // skills.
        SkillsGrid.onCustomSort = (t1, t2) =>
        {
            var index1 = skills.FindIndex(s => t1.FindChild("Image") != null && s.SkillProfile.IconSprite == t1.FindChild("Image").GetComponent<UI2DSprite>().sprite2D);
            var index2 = skills.FindIndex(s => t2.FindChild("Image") != null && s.SkillProfile.IconSprite == t2.FindChild("Image").GetComponent<UI2DSprite>().sprite2D);
            return (index1 == -1 ? 100 : index1) - (index2 == -1 ? 100 : index2);
        };

        SkillsGrid.sorting = UIGrid.Sorting.Custom;
        SkillsGrid.Reposition();
    }

    /// <summary>
    /// Switches to boss mode, so the hit zones start sliding out, then creates a new boss GUI with
    /// its hit hints and sets the sub-boss tween state.
    /// </summary>
    public void StartBossFight()
    {
        _combatMode = CombatMode.BossMode;

        var bossGuiContainer = NGUITools.AddChild(FarRoot.gameObject, BossGUIPrefab);
        _bossGUIInstance = bossGuiContainer.GetComponent<BossGUI>();
        _bossGUIInstance.CreateBossHitHints();

        TweenerStateManager.Instance.SetState(TweenerStateManager.GUIState.SubbossFight);
    }

    /// <summary>
    /// Returns to combat mode only from boss mode, so calling it outside a boss fight, as Reset
    /// does, changes nothing.
    /// </summary>
    public void StopBossFight()
    {
        if (_combatMode != CombatMode.BossMode)
        {
            return;
        }

        _combatMode = CombatMode.CombatMode;

		TweenerStateManager.Instance.SetState(TweenerStateManager.GUIState.Combat);

        StartCoroutine(HideBossGUI());
    }

    /// <summary>
    /// Waits until the boss GUI's tweener has disabled itself, then destroys the GUI and
    /// reactivates the hidden objects without clearing the list.
    /// </summary>
    private IEnumerator HideBossGUI()
    {
        if (_bossGUIInstance == null)
        {
            yield break;
        }

        var tweener = _bossGUIInstance.GetComponent<UITweener>();

        while (tweener != null && tweener.enabled)
        {
            yield return null;
        }

        NGUITools.Destroy(_bossGUIInstance.gameObject);

        foreach (var obj in _hiddenGameObjects)
        {
            NGUITools.SetActive(obj, true);
        }
    }

	/// <summary>
	/// Replaces any existing warming GUI, optionally plays the HUD tweens with the flag set to
	/// true, and sets which parts the new GUI shows.
	/// </summary>
	public void StartWarmingGui(WarmingGUI.ShownParts type = WarmingGUI.ShownParts.All, bool tweenGui = true)
	{
		StopWarmingGui();

		_warmingGameObject = WarmingController.Instance.CreateWarmingGui();

        if (tweenGui)
        {
            TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.Hud, true);
        }

		var gui = _warmingGameObject.GetComponent<WarmingGUI>();
		gui.Type = type;
	}

	public void StopWarmingGui()
	{
		if (_warmingGameObject == null)
		{
			return;
		}

		// Taking it out of the hidden list keeps ShowObjects from touching it after it is
		// destroyed.
		if (_hiddenGameObjects.Contains(_warmingGameObject))
		{
			_hiddenGameObjects.Remove(_warmingGameObject);
		}

		NGUITools.Destroy(_warmingGameObject.gameObject);
		_warmingGameObject = null;

		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

    /// <summary>
    /// Moves and shrinks every existing notification, then places a pooled one at the container's
    /// origin and schedules its return to the pool.
    /// </summary>
    public void ShowNotification(string text, Color color, Sprite iconSprite = null)
    {
        foreach (Transform oldNotificaton in NotificationContainer.transform)
        {
            var p = oldNotificaton.localPosition;
            p.y += OldNotificationYShift;
            oldNotificaton.localPosition = p;
            oldNotificaton.localScale = Vector3.one * OldNotificationsScale;
        }

        // The pool key combines text and color, so only a notification with the same text and
        // color is reused.
        var key = "Notification" + text + color;
        var notificationObj = ObjectPool.GetObjectNGUI(key, NotificationContainer.gameObject, NotificationPrefab);

        var notification = notificationObj.GetComponent<Notification>();
        notification.Init(text, color, iconSprite);

        notificationObj.transform.localPosition = Vector3.zero;
        notificationObj.transform.localScale = Vector3.one;
        notificationObj.transform.localRotation = Quaternion.identity;

        StartCoroutine(FreeNotificationCoroutine(key, notificationObj));
    }

    /// <summary>
    /// Waits one second in scaled time, then spends the rest of the lifetime in character time,
    /// keeping the animator speed matched to the character's time-warp factor. Example: a lifetime
    /// of 3 leaves 2 units of character time after the first second.
    /// </summary>
    private IEnumerator FreeNotificationCoroutine(string key, GameObject obj)
    {
        float timer = NotificationLifetime;

        Animator animator = obj.GetComponent<Animator>();
        
        yield return new WaitForSeconds(1);
        timer--;

        while (timer > 0)
        {
            animator.speed = TimeWarpContoller.Instance.CharacterTimeWarpFactor;
            timer -= TimeWarpContoller.Instance.CharacterDeltaTime;
            yield return null;
        }

        if (obj != null)
        {
            ObjectPool.FreeObject(obj);
        }
    }

    public GameObject ShowWeaponCharges()
    {
        _weaponCharges.SetActive(true);
        _weaponChargesWidget.AnimationOn();
        return _weaponCharges;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Does nothing when the game is already paused or a level-complete, fail, leave or shop
        // dialog exists.
        if((Global.Instance != null && Global.Instance.GamePause)
            || _levelCompleteDialogInstance != null || _failDialogInstance != null || _leaveDialog != null || _mainShopInstance != null)
            return;
        // Outside the editor, returning to the application pauses the game through the normal
        // toggle.
        if(!Application.isEditor && !pauseStatus)
            OnGuiTogglePause();
    }

    public void OnCharacterKilled()
    {
        StartCoroutine(OnCharacterKilledCoroutine());
    }

    public void OnCriticalDeath()
    {
        DeathSaturationAnimator.SetTrigger("PlayCritDeath");
    }

    public void OnEnemyKilled(Enemy enemy)
    {
        StartCoroutine(EnemyKilledCoroutine(enemy));
    }

    /// <summary>
    /// Waits a frame and stops if the enemy is gone; otherwise it runs the enemy-death material
    /// event for two frames.
    /// </summary>
    private IEnumerator EnemyKilledCoroutine(Enemy enemy)
    {
        yield return null;

        if (enemy == null)
        {
            yield break;
        }

        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.EnemyDeath, this, enemy.GetComponent<MaterialHandler>());

        yield return null;
        yield return null;

        MaterialController.Instance.StopEvent(this);
    }

    /// <summary>
    /// Hides the hit zones and canvas, plays the HUD tweens, resets the multiplier and starts the
    /// death animation, then shows the death popup after two seconds.
    /// </summary>
    private IEnumerator OnCharacterKilledCoroutine()
    {
        LeftHitZoneCanvasGroup.alpha = RightHitZoneCanvasGroup.alpha = 0;
        Canvas.gameObject.SetActive(false);

        TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.Hud, true);
        
        if (FlawlessController != null)
        {
            FlawlessController.Counter = 1;
            FlawlessController.Percent = 0;
        }
        DeathSaturationAnimator.SetTrigger("PlayCharacterDeath");
        yield return new WaitForSeconds(2.0f);

        _characterKilledPopup = NGUITools.AddChild(NearRoot.gameObject, CharacterDeathPopup);
    }

    /// <summary>
    /// Restores the hit zones, canvas and HUD tweens, and removes the death popup if it was
    /// created.
    /// </summary>
    public void OnCharacterResurrected()
    {
        LeftHitZoneCanvasGroup.alpha = RightHitZoneCanvasGroup.alpha = 1;
		Canvas.gameObject.SetActive(true);

		TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.Hud);
        
        if (_characterKilledPopup != null)
        {
            Destroy(_characterKilledPopup);
            _characterKilledPopup = null;
        }
    }

    /// <summary>
    /// Skipped until scripts are prewarmed; after that it plays the hurt animation and a 0.2-second
    /// material flash.
    /// </summary>
    public void OnCharacterHurt()
    {
        if (Global.IsScriptsPrewarmed)
        {
            StartCoroutine(OnCharacterHurtCoroutine());
        }
    }

    private IEnumerator OnCharacterHurtCoroutine()
    {
        DeathSaturationAnimator.SetTrigger("PlayCharacterHurt");
        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.CharacterDeathLight, this);

        yield return new WaitForSeconds(0.2f);

        MaterialController.Instance.StopEvent(this);
    }

    /// <summary>
    /// Creates the popup under NearRoot and initialises it with the booster's profile.
    /// </summary>
    public void ShowBoosterActivationPopup(AbstractBoosterProfile profile)
    {
        var popupInstance = NGUITools.AddChild(NearRoot.gameObject, BoosterActivatedPopupPrefab);
        var popup = popupInstance.GetComponent<BoosterActivatedPopup>();
        popup.Init(profile);
    }
}
