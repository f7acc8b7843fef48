using UnityEngine;
using System.Collections;
using System.Linq;

/// <summary>
/// Singleton that runs the warm-up sequence. Setting IsWarmingPlaying to true calls StartWarming,
/// which picks a random animation, opens the warming GUI, applies a delayed FOV curve and starts
/// the tutorial if one exists. Update counts the timers down, shows the HUD after a delay and
/// returns the character to idle when the animation time runs out. WarmingGuiAnimator drives the
/// GUI object made by CreateWarmingGui and ends the sequence by setting IsWarmingPlaying to false.
/// </summary>
public class WarmingController : MonoBehaviour
{
    // Set in inspector
    public WarmingProfile Profile;

    private float _hitRangeTimer; // таймер изменения ренджа удара
    /// <summary>
    /// Time left in the chosen character animation; at zero the character is set back to idle.
    /// </summary>
    private float _animationTimer;
    private float _animationLength;

    /// <summary>
    /// Time left in the whole warm-up; Update keeps running while it is positive, even after
    /// IsWarmingPlaying turns false.
    /// </summary>
    private float _timer;
    private bool _isWarmingPlaying;
    private bool _isHudShown;

    public static WarmingController Instance { get; private set; }
    /// <summary>
    /// Goes from 0 when warming starts to 1 when the hit range timer runs out. Example: duration 2
    /// and timer 0.5 give 0.75.
    /// </summary>
    public float HitRangeScale { get { return 1f - _hitRangeTimer / Profile.IncreaseHitRangeDuration; } }

    private GameObject WarmingGuiPrefab
    {
        get { return Profile != null ? Profile.WarmingGUIPrefab : null; }
    }

    public bool IsWarmingPlaying
    {
        get
        {
            return _isWarmingPlaying;
        }
        set
        {
            // Turning on sticks only if StartWarming succeeds; turning off also runs StopWarming.
            if (value == _isWarmingPlaying) return;

            if (value)
            {
                _isWarmingPlaying = StartWarming();
            }
            else
            {
                _isWarmingPlaying = value;
                StopWarming();
            }
        }
    }

    public void Init(WarmingProfile warmingProfile)
    {
        Profile = warmingProfile;
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        UpdateWarming();
    }

    private void UpdateWarming()
    {
        // Idle once the overall timer is spent and warming is not playing.
        if (_timer <= 0 && !IsWarmingPlaying) return;

        _hitRangeTimer -= Time.deltaTime;
        _hitRangeTimer = Mathf.Max(_hitRangeTimer, 0);

        _timer -= Time.deltaTime;
        _animationTimer -= Time.deltaTime;

        // Shows the HUD once HudShowDelay has passed. Example: with Duration 5 and delay 1, it
        // happens when the timer reaches 4.
        if (!_isHudShown && _timer <= Profile.Duration - Profile.HudShowDelay)
        {
            TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.Hud, false, false, null);
            _isHudShown = true;
        }

        // This runs on every updating frame after the animation timer ends, not just once.
        if (_animationTimer <= 0)
        {
            SetIdleAnimation();
        }
    }

    private bool StartWarming()
    {
        var character = Global.Instance.Character;
        if (character == null) return false;

        // Without a profile, a GUI prefab or at least one animation entry, warming does not start
        // and the flag stays false.
        if (Profile == null || Profile.WarmingGUIPrefab == null || !Profile.DurationMap.Any()) return false;

        _timer = Profile.Duration;
        // With a tutorial controller present, only the mode name part of the GUI is shown.
        CombatSceneGuiMap.Instance.StartWarmingGui(GameTuturialController.Instance == null ? WarmingGUI.ShownParts.All : WarmingGUI.ShownParts.ModeNameOnly, true);

        // The animation entry is chosen at random.
        var animationElem = Profile.DurationMap[Random.Range(0, 1000) % Profile.DurationMap.Count];
        _animationTimer = _animationLength = animationElem.Duration;

        StartCoroutine(StartWarmingAnimation(animationElem.WarmingType, character));

        _hitRangeTimer = Profile.IncreaseHitRangeDuration;

        if (GameTuturialController.Instance != null)
        {
            GameTuturialController.Instance.StartTutorial();
        }

        var keyframes = new System.Collections.Generic.List<Keyframe>(Profile.FovCurve.keys);
        // Copies the first keyframe and shifts all keys after the copy by FovCurveDelay, so the
        // FOV holds its starting value through the delay. Example: keys at 0 and 1 with delay 0.5
        // become 0, 0.5 and 1.5.
        keyframes.Insert(0, keyframes[0] /* duplicate first keyframe */);
        for (int i = 1; i < keyframes.Count; i++)
        {
            var kf = keyframes[i];
            keyframes[i] = new Keyframe(kf.time + animationElem.FovCurveDelay, kf.value, kf.inTangent, kf.outTangent);
        }
        var fovCurve = new AnimationCurve(keyframes.ToArray());

        CombatCamera.Instance.SetCustomSettings(fovCurve, false);

        _isHudShown = false;
        return true;
    }

    private IEnumerator StartWarmingAnimation(Unit.WarmingType animationType, MainCharacter character)
    {
        yield return null; // самый первый апдейт камеры происходит по дефолтной FOV-камере, из-за этого карты оказываются в плашке
        character.CurrentState = Unit.UnitState.Warming;
        character.SetAnimation(Unit.MainAnimationState.Warming, (int)animationType, true);
        // Starts the animator state named after the warming type at normalized time 0.1.
        character.UnitAnimator.Play(animationType.ToString(), -1, 0.1f);
        character.MoveCurrentWeaponToBack();
    }

    private void StopWarming()
    {
        if (_animationTimer > 0) // прервали анимацию
        {
            SetIdleAnimation();
        }
        if (Global.Instance.Character.CurrentWeapon == null) // если не сменили оружие, возвращем назад
        {
            Global.Instance.Character.MoveBackWeaponToCurrent();
        }
        CombatSceneGuiMap.Instance.StopWarmingGui();
    }

    /// <summary>
    /// Puts the character back in the idle state and idle animation.
    /// </summary>
    private void SetIdleAnimation()
    {
        var character = Global.Instance.Character;
        character.CurrentState = Unit.UnitState.Idle;
        character.SetAnimation(Unit.MainAnimationState.Idle, 0, false);
    }

    public GameObject CreateWarmingGui()
    {
        // Adds the GUI as a child of the far root and starts the coroutine that times it.
        var result = NGUITools.AddChild(CombatSceneGuiMap.Instance.FarRoot.gameObject, WarmingGuiPrefab);
        StartCoroutine(WarmingGuiAnimator(result));
        return result;
    }

    private IEnumerator WarmingGuiAnimator(GameObject warmingObj)
    {
        // Sets the field directly, so StartWarming is not run from here.
        _isWarmingPlaying = true;
        var animator = warmingObj.GetComponent<Animator>();

        // Plays the first part, freezes the animator for the rest of the chosen animation length,
        // then resumes. Without an Animator, the coroutine stops after the first part.
        yield return new WaitForSeconds(Profile.AnimationFirstPartLength);
        if (animator == null) yield break;
        var oldSpeed = animator.speed;
        animator.speed = 0;
        yield return new WaitForSeconds(_animationLength - Profile.AnimationFirstPartLength);

        // While the animator is frozen, the screen fades, a popup is shown for each booster that
        // asks for one, one per interval, and the screen fades back.
        if (BoosterController.Instance.Boosters.Exists(b => b.AbstractProfile.ShowActivationPopup))
        {
            CombatCamera.Instance.FadeIn(0, Profile.BoosterScreenFadePower, Profile.BoosterScreenFadeInDuration, LevelBackgroundProfile.Layer.LayerType.WingsOfThePoenix);
            foreach (var booster in BoosterController.Instance.Boosters)
            {
                if (!booster.AbstractProfile.ShowActivationPopup) continue;
                CombatSceneGuiMap.Instance.ShowBoosterActivationPopup(booster.AbstractProfile);
                yield return new WaitForSeconds(Profile.BoosterShowInterval);
            }
            CombatCamera.Instance.FadeOut(Profile.BoosterScreenFadeOutDuration, LevelBackgroundProfile.Layer.LayerType.WingsOfThePoenix);
        }

        if (animator == null) yield break;
        animator.speed = oldSpeed;
        yield return new WaitForSeconds(Profile.AnimationSecondPartLength);
        // Going through the setter runs StopWarming.
        IsWarmingPlaying = false;

    }

    private void OnDestroy()
    {
        // Only clears the singleton if it still points to this instance.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
