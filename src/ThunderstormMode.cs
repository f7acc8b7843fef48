/*
 * Runs the thunderstorm game mode: the scene stays dark and flashes light in bursts driven by
 * random timers from the profile. Each timer draws a wait, a flash count and a duration and pause
 * per flash. A timer switching on emits one particle on every lightning system and plays a thunder
 * sound. Every frame the mode advances its timers and shows the light scene while any timer is on.
 * Erase and OnDestroy stop the background sound and detach the volume handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using MasterGame;
using UnityEngine;

public class ThunderstormMode : GameModeBase<ThunderstormModeProfile>
{
    #region Fields

    /// <summary>
    /// There is one timer per profile entry. It walks through its drawn flashes in order and draws
    /// a new sequence after the last pause.
    /// </summary>
    private class ThunderModeTimer
    {
        #region Fields

        private readonly ThunderstormModeProfile.ThunderTimer _timerProfile;
        private float[] _thunderPauses;
        private float[] _thunderDurations;
        private float[] _thunderBrightness;
        private float _waitDuration;
        private int _currentThunder;
        private int _lastThunder;
        private bool _isThunderEnabled;

        #endregion

        #region Constructors

        public ThunderModeTimer(ThunderstormModeProfile.ThunderTimer thunderTimer)
        {
            _timerProfile = thunderTimer;
            Reset();
        }

        #endregion

        #region Properties

        public bool IsThunderEnabled
        {
            get { return _isThunderEnabled; }
            private set
            {
                // Thunder is emitted only on an off-to-on change. It goes through the static
                // Instance, so it relies on this mode being the current one.
                if (value && !_isThunderEnabled)
                    ThunderstormMode.Instance.EmitThunder();

                _isThunderEnabled = value;
            }
        }

        #endregion

        #region Methods

        private void Reset()
        {
            if (_timerProfile == null)
                return;

            _currentThunder = 0;
            // The integer Random.Range leaves out its upper bound, hence the +1: MinNumberFlash 2
            // and MaxNumberFlash 4 give 2, 3 or 4 flashes.
            int thunderNumbers = UnityEngine.Random.Range(_timerProfile.MinNumberFlash, _timerProfile.MaxNumberFlash + 1);
            _thunderPauses = new float[thunderNumbers];
            _thunderDurations = new float[thunderNumbers];
            // The wait is drawn again on every reset, so a new delay comes before each sequence.
            _waitDuration = UnityEngine.Random.Range(_timerProfile.MinWaitDuration, _timerProfile.MaxWaitDuration);
            _thunderBrightness = new float[thunderNumbers];

            for (var i = 0; i < thunderNumbers; i++)
            {
                _thunderPauses[i] = UnityEngine.Random.Range(_timerProfile.MinPauseFlash, _timerProfile.MaxPauseFlash);
                _thunderDurations[i] = UnityEngine.Random.Range(
                    _timerProfile.MinThunderDuration,
                    _timerProfile.MaxThunderDuration);
                _thunderBrightness[i] = UnityEngine.Random.Range(
                    _timerProfile.MinFlashBrightness,
                    _timerProfile.MaxFlashBrightness);
            }
        }

        public void Update(float deltaTime)
        {
            // принудительная задержка перед первой вспышкой
            if (_waitDuration > 0)
            {
                _waitDuration -= deltaTime;

                if (_waitDuration <= 0)
                    IsThunderEnabled = true;

                return;
            }

            // A flash stays lit while its duration is positive. The setter emits thunder only when
            // a flash begins after an unlit pause.
            if (_thunderDurations[_currentThunder] > 0)
            {
                _thunderDurations[_currentThunder] -= deltaTime;
                IsThunderEnabled = true;
            }

            // The pause starts in the same call that uses up the duration, and it turns the light
            // off.
            if (_thunderDurations[_currentThunder] <= 0 && _thunderPauses[_currentThunder] > 0)
            {
                _thunderPauses[_currentThunder] -= deltaTime;
                IsThunderEnabled = false;
            }

            // Example with steps of 0.25, duration 0.5 and pause 0.5: the first call is lit with
            // 0.25 left. The second call ends the duration and spends 0.25 of the pause unlit. The
            // third call empties the pause and moves on to the next flash.
            if (_thunderPauses[_currentThunder] <= 0)
                _currentThunder++;

            // After the last flash, the whole sequence is drawn again, including the initial wait.
            if (_currentThunder == _thunderDurations.Length)
                Reset();
        }
        #endregion
    }
    private List<ThunderModeTimer> _timers = new List<ThunderModeTimer>();
    private List<ParticleSystem> _lightningEffects = new List<ParticleSystem>();
    private List<FxController.ParticleSystemContainer> _lightingEffectsContainers = new List<FxController.ParticleSystemContainer>();
    private List<FxController.ParticleSystemContainer> _rainEffects = new List<FxController.ParticleSystemContainer>();
    private bool _isThunderEnabled;
    private EventInstance _backgroundSound;
    #endregion

    #region Properties

    public static ThunderstormMode Instance
    {
        get { return GameModeController.Instance.CurrentGameMode as ThunderstormMode; }
    }

    public override CommonMaterialPropertiesMap.SceneTypeMap.SceneMode SceneMode
    {
        get
        {
            return CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.ThunderstormDark;
        }
    }

    private bool IsThunderEnabled
    {
        get { return _isThunderEnabled; }
        set
        {
            // Acting only on a real change stops Update from setting the scene material every
            // frame.
            if (value == _isThunderEnabled)
                return;

            _isThunderEnabled = value;
            MaterialController.Instance.CurrentSceneMode = IsThunderEnabled
                ? CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.ThunderstormLight
                : CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.ThunderstormDark;
        }
    }

    public override string ModeName
    {
        get { return "thunder"; }
    }

    #endregion

    #region Methods

    public override void Reset()
    {
        base.Reset();

        InitTimers();

        // The effects of an earlier reset are freed before new ones are taken from the pool.
        RemoveEffects();

        CombatCamera.Instance.CreateBackgroundEffect(FxEventMapProfile.FxEvent.ThunderstormRain,
            effects => { _rainEffects = effects; });
        CombatCamera.Instance.CreateBackgroundEffect(FxEventMapProfile.FxEvent.ThunderstormLightning,
            effects =>
            {
                _lightingEffectsContainers = effects;
                _lightningEffects = effects.SelectMany(c => c.Effect.GetComponentsInChildren<ParticleSystem>()).ToList();
            });
    }

    protected override void Start()
    {
        base.Start();

        // base.Start has already run Reset, which built the timers; they are built again here
        // before the sound starts.
        InitTimers();

        SoundController.Instance.OnEffectsVolumeChanged += OnEffectsVolumeChanged;
        _backgroundSound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Background,
            (int)SoundControllerProfile.BackgroundSounds.ThunderstormMode);
    }

    private void OnEffectsVolumeChanged(float value)
    {
        // With no background sound, a zero volume leaves it unstarted. Any other volume starts the
        // sound first and then applies the volume.
        if (_backgroundSound == null)
        {
            if (Mathf.Approximately(value, 0))
                return;

            _backgroundSound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Background,
                (int)SoundControllerProfile.BackgroundSounds.ThunderstormMode);
        }

        if (_backgroundSound != null)
            _backgroundSound.setVolume(value);
    }

    protected override void Update()
    {
        base.Update();

        var deltaTime = Global.Instance.Character.DeltaTime;
        // Frames whose character delta time is at or below 0.00001 leave the timers untouched.
        if (deltaTime > 0.00001f)
        {
            foreach (var timer in _timers)
                timer.Update(deltaTime);
        }

        // While a CriticalDeathBuff is executing, the light or dark state is left as it is.
        if (!AbstractBuff.ExecutedBuffs.Exists(b => b is CriticalDeathBuff))
        {
            IsThunderEnabled = _timers.Exists(x => x.IsThunderEnabled);
        }
    }

    private void InitTimers()
    {
        _timers = Profile.TunderTimers.Select(x => new ThunderModeTimer(x)).ToList();
    }

    private void EmitThunder()
    {
        foreach (var effect in _lightningEffects)
        {
            // Destroyed systems compare equal to null in Unity and are skipped.
            if (effect != null)
                effect.Emit(1);
        }
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Background,
            (int)SoundControllerProfile.BackgroundSounds.ThunderLightning);
    }

    public override void Erase()
    {
        StopSound();

        // The scene is set back to Basic before the effects are freed and the base erases the GUI.
        MaterialController.Instance.CurrentSceneMode = CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.Basic;

        RemoveEffects();

        base.Erase();
    }

    private void RemoveEffects()
    {
        foreach (var rainEffect in _rainEffects)
        {
            FxController.Instance.RemoveFx(rainEffect, true);
        }

        foreach (var lightingEffectsContainer in _lightingEffectsContainers)
        {
            FxController.Instance.RemoveFx(lightingEffectsContainer, true);
        }
    }

    private void StopSound()
    {
        // Both Erase and OnDestroy call this. Removing a handler that is no longer attached does
        // nothing.
        if (_backgroundSound != null)
            _backgroundSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        if (SoundController.Instance != null)
            SoundController.Instance.OnEffectsVolumeChanged -= OnEffectsVolumeChanged;
    }

    private void OnDestroy()
    {
        StopSound();
    }
    #endregion
}
