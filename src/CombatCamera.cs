/*
 * Drives the combat camera each frame: it computes a target field of view from the current mode,
 * moves the camera along x toward the main character (or a character–enemy midpoint during a
 * critical death), steps the real FOV toward the target, and sets the secondary camera's depth.
 * The combat FOV is derived so that the profile's scene width fits at the character's depth, and
 * the scene-width helpers invert that relation. Through a BackgroundSwitcher it also builds,
 * switches and fades backgrounds. It starts background effects once the character is ready and
 * forwards shake events to shaker components on this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class CombatCamera : MonoBehaviour
{
    /// <summary>
    /// Custom follows an animation curve; every other mode blends between CombatFov and a profile
    /// FOV over FovChangeDuration.
    /// </summary>
    public enum CameraMode
    {
        Combat,
        BossFight,
        CriticalDeath,
        IntermediateDeathAnimation,
        Custom
    }

    /// <summary>
    /// Kept at the same FOV as this camera by InitProfile and MoveFov; its depth is set in
    /// UpdateCameraDepth.
    /// </summary>
    public Camera        DynamicCamera;

    /// <summary>
    /// Length of the custom curve in seconds, taken from the largest key time in SetCustomSettings.
    /// </summary>
    private float                          _customFovChangeDuration = 0f;
    private AnimationCurve                 _customCurve;
    private GameObject                     _rootCameraObject;

    public CombatCameraProfile CameraProfile;

    /// <summary>
    /// Shared transition timer: in non-custom modes it is clamped to 0..FovChangeDuration, counting
    /// down in Combat and up elsewhere; in Custom it runs from 0 to the curve length.
    /// </summary>
    private float _switchCombatModeTimer;

    public CameraMode CurrentMode = CameraMode.Combat;

    private LevelScenario _levelScenario;

    private float _targetFov;
    /// <summary>
    /// Zero means not yet computed; the CombatFov getter then computes it lazily.
    /// </summary>
    private float _combatFov = 0f;

    private Camera _camera;

    private float _lastSceneWidthComputingFov;
    private float _currentSceneWidth;

    public float SceneWidth { get; private set; }

    /// <summary>
    /// When true, Custom mode holds the curve's last value instead of returning to Combat.
    /// </summary>
    private bool _isInfiniteCustom = false;

    public BackgroundSwitcher BackgroundSwitchController { get; private set; }


    // ************************************************************** //

    public static CombatCamera Instance { get; private set; }

    public float ZShift                       { get { return CameraProfile.ZShift; } }
    /// <summary>
    /// Width visible at the character's depth with the camera's current FOV; it is recomputed
    /// whenever that FOV is not approximately equal to the stored one.
    /// </summary>
    public float CurrentFovSceneWidth {
        get {
            if (!Mathf.Approximately(_camera.fieldOfView, _lastSceneWidthComputingFov)) {
                _currentSceneWidth = this.GetScreenWidth(Global.Instance.Character.Pos.z, this._camera.fieldOfView);
            }

            return _currentSceneWidth;
        }
    }

    public Vector3 Pos                        { get { return transform.position; } }
    public float CombatFov {
        get  {
            if (this._combatFov == 0f) {
                this._combatFov = CalculateCombatFov();
            }

            return this._combatFov;
        }
    }


    // ************************************************************** //


    private void Awake()
    {
        Instance = this;
        _camera = GetComponent<Camera>();
        // Needs CameraProfile, Camera.main and a MainCharacter in the scene already at Awake.
        _combatFov = CalculateCombatFov();

        // Reuses an existing switcher or adds one, so the controller is set after Awake.
        BackgroundSwitchController = GetComponent<BackgroundSwitcher>() ?? gameObject.AddComponent<BackgroundSwitcher>();
        SnappedBackground.RemoveAllSnappedObjects();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Start()
    {
        InitProfile();
    }


    // ************************************************************** //


    private void InitProfile()
    {
        // Without a profile, neither camera's FOV nor SceneWidth is set here.
        if (CameraProfile == null)
            return;

        var cam = _camera;
        // Both cameras start at the combat FOV, and the target matches it, so no easing happens at
        // startup.
        var fov = _targetFov = CombatFov;
        DynamicCamera.fieldOfView = fov;
        cam.fieldOfView = fov;
        CalcSceneWidthForScene();
    }

    /// <summary>
    /// Picks the vertical FOV that shows the profile's SceneWidth horizontally at the character's
    /// depth, e.g. width 20, aspect 2 gives height 10; at distance 10, atan2(5, 10) ≈ 26.57°,
    /// doubled to ≈ 53.13°.
    /// </summary>
    private float CalculateCombatFov()
    {
        float aspect = Camera.main.aspect;

        var mainCharacter = FindObjectOfType<MainCharacter>();
        float z = mainCharacter.transform.position.z - Camera.main.transform.position.z;

        float width = CameraProfile.SceneWidth;

        float height = width / aspect;
        float verticalFov = Mathf.Atan2(height / 2, z) * Mathf.Rad2Deg * 2.0f;

        return verticalFov;
    }


    // ************************************************************** //


    private void UpdateCameraPos()
    {
        // Records progress so the error log shows where an exception occurred.
        int step = 0;
        try
        {
            MainCharacter mainCharacter = Global.Instance.Character;
            // A camera lock from any buff freezes the position entirely.
            if (mainCharacter == null || AbstractBuff.LockCameraAny)
            {
                return;
            }
            step = 1;

            CriticalDeathBuff cdBuff     = AbstractBuff.ExecutedBuffs.OfType<CriticalDeathBuff>().FirstOrDefault();

            var         myCameraPos      = transform.position;
            // During a critical death with an enemy, the focus is the midpoint of both AssPos
            // values.
            Vector3     focusPoint       = cdBuff == null || cdBuff.Enemy == null ? mainCharacter.Pos : (mainCharacter.AssPos + cdBuff.Enemy.AssPos) / 2;

            step = 2;
            // Proportional follow: with multiplier 2 and an offset of 3, the camera moves 6 units
            // per second, slowing as the gap closes.
            var         dx               = (focusPoint.x - myCameraPos.x) * CameraProfile.MoveSpeedMultiplier;

            var         lastXPos        = transform.position.x;

            step = 3;
            if (cdBuff != null && cdBuff.Enemy != null && _customCurve != null)
            {
                step = 4;
                // Curve values are multipliers of CombatFov, as in UpdateTargetFov, so these bound
                // the FOV the curve can produce.
                var minFoVCurve = _customCurve.keys.Min(k => k.value);
                var maxFoVCurve = _customCurve.keys.Max(k => k.value);
                //we need targetPos when fov = maxFoV, LevelToolPos when fov = minFoV
                var alpha = Mathf.InverseLerp(minFoVCurve * CombatFov, maxFoVCurve * CombatFov, DynamicCamera.fieldOfView);
                // Example: curve values 0.5..1 and CombatFov 60 give a range of 30..60; a current
                // FOV of 45 yields alpha 0.5, placing x halfway between the focus and the
                // character.
                var xPos = Mathf.Lerp(focusPoint.x, mainCharacter.Pos.x, alpha);
                    
                // Here x is set directly rather than eased; y and z always come from the profile
                // height and the focus z minus ZShift.
                transform.position = new Vector3(xPos, CameraProfile.Height, focusPoint.z - CameraProfile.ZShift);
            }
            else
            {
                step = 5;
                transform.position = new Vector3(dx * Time.deltaTime + transform.position.x, CameraProfile.Height, focusPoint.z - CameraProfile.ZShift);
            }
            step = 6;

            step = 7;
            if (BackgroundSwitchController != null) {
                // Passes this frame's actual horizontal displacement to the background switcher.
                var xAxisOffset = transform.position.x - lastXPos;
                BackgroundSwitchController.OnCameraMoved(xAxisOffset);
            }

            step = 8;
        }
        catch (Exception e)
        {
            // The exception is logged rather than rethrown, so the FOV and depth steps in Update
            // still run.
            Debug.LogError("error in CombatCamera.UpdateCameraPos() at step " + step + " \n" +  e);
        }
    }

    void Update()
    {
        // FOV target comes first. The critical-death branch of UpdateCameraPos reads
        // DynamicCamera's FOV, which was set by the previous frame's MoveFov.
        UpdateTargetFov();
        UpdateCameraPos();
        MoveFov();
        UpdateCameraDepth();
    }

    /// <summary>
    /// With forced set, the early returns are skipped, letting SetFovInstant recompute the target
    /// while the timer is already at its end.
    /// </summary>
    private void UpdateTargetFov(bool forced = false)
    {
        if (CurrentMode == CameraMode.Custom)
        {
            _switchCombatModeTimer = Mathf.Min(_switchCombatModeTimer + Time.deltaTime, _customFovChangeDuration);
            // The timer is clamped to the curve length; the target is CombatFov times the curve
            // value at that time.
            var timeAlpha = _customCurve.Evaluate(_switchCombatModeTimer);
            _targetFov = CombatFov * timeAlpha;

            if (_switchCombatModeTimer >= _customFovChangeDuration && !_isInfiniteCustom)
            {
                // Both ends of the Combat lerp are CombatFov, so the target snaps back at once,
                // and the return is smoothed only by MoveFov's step limit.
                _switchCombatModeTimer = CameraProfile.FovChangeDuration;
                CurrentMode = CameraMode.Combat;
            }
        }
        else
        {
            switch (CurrentMode)
            {
                case CameraMode.Combat:
                    {
                        // Combat counts the timer down and stops at 0.
                        if (!forced && _switchCombatModeTimer <= 0)
                            return;
                        _switchCombatModeTimer -= Time.deltaTime;
                    }
                    break;
                case CameraMode.BossFight:
                case CameraMode.CriticalDeath:
                case CameraMode.IntermediateDeathAnimation:
                    {
                        // Non-combat modes count up and stop at FovChangeDuration.
                        if (!forced && _switchCombatModeTimer >= CameraProfile.FovChangeDuration)
                            return;
                        _switchCombatModeTimer += Time.deltaTime;
                    }
                    break;
            }

            _switchCombatModeTimer = Mathf.Clamp(_switchCombatModeTimer, 0, CameraProfile.FovChangeDuration);
            // Example: duration 1 s and timer 0.25 give t 0.25; with BossFightFov 40 and CombatFov
            // 60, the target is 55.
            var t = _switchCombatModeTimer / CameraProfile.FovChangeDuration;

            var targetFov = CombatFov;
            if (CurrentMode == CameraMode.BossFight)
            {
                targetFov = CameraProfile.BossFightFov;
            }
            else if (CurrentMode == CameraMode.CriticalDeath)
            {
                targetFov = CameraProfile.CriticalDeathFov;
            }
            else if (CurrentMode == CameraMode.IntermediateDeathAnimation)
            {
                targetFov = CameraProfile.IntermediateDeathAnimationFov;
            }

            // Switching between two non-combat modes keeps the timer, so the blend continues from
            // its current t instead of restarting.
            _targetFov = Mathf.Lerp(CombatFov, targetFov, t);
        }
    }

    private void MoveFov()
    {
        var cam = _camera;
        // The FOV moves by at most MaxFovChangeSpeed per call (per frame), and the same value is
        // copied to DynamicCamera.
        var fov = DynamicCamera.fieldOfView = cam.fieldOfView = Mathf.MoveTowards(_camera.fieldOfView, _targetFov, CameraProfile.MaxFovChangeSpeed);
    }

    public void SetCustomSettings(AnimationCurve curve, bool isInfinite = false)
    {
        _customCurve = curve;
        // Enumerable.Max throws on an empty sequence, so the curve needs at least one key.
        _customFovChangeDuration = curve.keys.Max(k => k.time);

        CurrentMode = CameraMode.Custom;
        // Resetting the timer makes the curve play from its start.
        _switchCombatModeTimer = 0;
        _isInfiniteCustom = isInfinite;
    }

    public void SetFovInstant()
    {
        // Puts the timer at the end of the current mode's transition; only the target jumps, while
        // the real FOV still moves through MoveFov.
        _switchCombatModeTimer = CurrentMode == CameraMode.Combat ? 0 : CameraProfile.FovChangeDuration;
        UpdateTargetFov(true);
    }

    private void UpdateCameraDepth()
    {
        // Depth is 0 while a dialog is showing and 2 otherwise.
        this.DynamicCamera.depth = CombatSceneGuiMap.Instance.IsShowingDialog ? 0 : 2;
    }

    public void SetLevel(LevelScenario levelScenario)
    {
        // An incomplete scenario leaves the level and backgrounds unchanged.
        if (levelScenario == null || levelScenario.Layer == null || levelScenario.Layer.Layers == null)
        {
            return;
        }

        this._levelScenario = levelScenario;

        if (_rootCameraObject == null)
        {
            _rootCameraObject = new GameObject("RootCameraObject");
            _rootCameraObject.transform.position = transform.position;
            _rootCameraObject.transform.rotation = transform.rotation;
            // Backgrounds are parented to transform.parent later, so this root must exist before
            // building them.
            transform.parent = _rootCameraObject.transform;
        }

        DestroyBackgrounds();
        var profile = SurvivalController.Arena == null ? null : SurvivalController.Arena.SurvivalProfile;
        // The survival arena decides the background: the first stage's background, otherwise a
        // random one; with neither, the level layer is used.
        if (profile == null || (profile.Stages[0].Background == null && profile.RandomBackgrounds.Length == 0))
        {
            BackgroundSwitchController.BuildBackground(levelScenario.Layer, transform.parent.gameObject, true);
        }
        else
        {
            var backgroundWrapper = profile.Stages[0].Background == null
                ? profile.RandomBackgrounds[UnityEngine.Random.Range(0, profile.RandomBackgrounds.Length)]
                : profile.Stages[0].Background;
            this.SwitchBackground(backgroundWrapper.BackgroundName, true);
        }
    }

    public void SwitchBackground(string backgroundName, bool instant)
    {
        this.BackgroundSwitchController.SwitchBackground(backgroundName, transform.parent.gameObject, instant);
    }

    private void DestroyBackgrounds()
    {
        // Only LevelBackground components on this camera's own GameObject are destroyed.
        var destroyables = this.GetComponents<LevelBackground>().ToArray();
        for (var destroyableIndex = 0; destroyableIndex < destroyables.Length; destroyableIndex++)
        {
            var destroyable = destroyables[destroyableIndex];
            destroyable.CallDestroy();
        }
    }

    public void CreateEffects()
    {
        if (ThunderstormMode.Instance != null)
        {
            return;
        }

        // Needs SetLevel to have stored the scenario first; it is skipped while a thunderstorm
        // mode instance exists.
        StartCoroutine(StartBackgroundEffect(_levelScenario.Layer.StartFxEvent));
    }

    public void CreateBackgroundEffect(FxEventMapProfile.FxEvent fxEvent, Action<List<FxController.ParticleSystemContainer>> onCreated = null)
    {
        StartCoroutine(StartBackgroundEffect(fxEvent, onCreated));
    }

    private IEnumerator StartBackgroundEffect(FxEventMapProfile.FxEvent fxEvent, Action<List<FxController.ParticleSystemContainer>> onCreated = null)
    {
        // Waits frame by frame until the character and its FX event map exist.
        while (Global.Instance.Character == null || Global.Instance.Character.FxEventMap == null)
        {
            yield return null;
        }

        var effects = Global.Instance.Character.OnFxEvent(fxEvent, true);
        foreach (var t in effects)
        {
            // Every created effect is marked Unlimited before the callback receives the list.
            t.Unlimited = true;
        }

        if (onCreated != null)
        {
            onCreated(effects);
        }
    }

    public void FadeIn(float from, float to, float duration, LevelBackgroundProfile.Layer.LayerType layerType)
    {
        if (BackgroundSwitchController == null)
        {
            return;
        }

        // The switcher does the actual fade; a missing switcher makes this a no-op.
        BackgroundSwitchController.FadeIn(from, to, duration, layerType);
    }

    public void FadeOut(float duration, LevelBackgroundProfile.Layer.LayerType layerType)
    {
        if (BackgroundSwitchController == null)
        {
            return;
        }

        BackgroundSwitchController.FadeOut(duration, layerType);
    }

    public void CalcSceneWidthForScene()
    {
        var mainCharacter = Global.Instance.Character;
        // Uses CombatFov rather than the current FOV, unlike CurrentFovSceneWidth.
        SceneWidth = this.GetScreenWidth(mainCharacter.Pos.z);
    }

    public float GetScreenWidth(float z)
    {
        return GetScreenWidth(z, this.CombatFov);
    }

    public float GetScreenWidth(float z, float fov)
    {
        float distanceFromCameraToCharacter = Mathf.Abs(transform.position.z - z);
        // Example: distance 10 and FOV 60 give height 2·10·tan 30° ≈ 11.55; at aspect 16/9, width
        // ≈ 20.5.
        var height = 2.0f * distanceFromCameraToCharacter * Mathf.Tan(fov * 0.5f*Mathf.Deg2Rad);
        var width = height * _camera.aspect;

        return width;
    }

    public void OnShakeEvent(CameraShakerMap.ShakeEvent shakeEvent)
    {
        if (CameraProfile.ShakerMap == null)
            return;

        // Only the first matching entry is used; without a map or a match, nothing shakes.
        var info = CameraProfile.ShakerMap.ShakeInfos.FirstOrDefault(x => x.ShakeType == shakeEvent);
        if (info == null)
            return;

        foreach (var shaker in info.Shakers)
        {
            if (shaker != null)
            {
                // Each shaker is created on this camera's GameObject; null entries are logged and
                // skipped.
                shaker.CreateShaker(gameObject);
            }
            else
            {
                Debug.LogError("CameraShackerMap is broken");
            }
        }
    }

    public void OnRestartLevel()
    {
        // Stops every ICameraShaker component on this GameObject, including those created by
        // OnShakeEvent.
        var shakers = this.GetComponents<MonoBehaviour>().OfType<ICameraShaker>();
        foreach (var shaker in shakers)
        {
            shaker.Stop();
        }
    }
}
