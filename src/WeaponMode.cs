/*
 * Runs the weapon game mode. It gives the character the profile's weapon with InfinityHits set and
 * plays its own background sound. It also ramps WeaponModeTimeFactor from the start value to the
 * end value over IncreaseSpeedTime. Reset restarts the ramp and spawns the weapon a frame later.
 * Erase stops the sound, sets the factor back to 1 and drops the weapon before the base erases the
 * GUI.
 */
using System.Collections;
using FMOD.Studio;
using UnityEngine;

public class WeaponMode : GameModeBase<WeaponModeProfile>
{
    #region Fields

    private float _timer;
    public EventInstance _backgroundSound;
    private float _weaponModeTimeFactor = 1.0f;
    #endregion

    #region Properties

    public override string ModeName
    {
        get { return "weapon"; }
    }

    public static WeaponMode Instance
    {
        get { return GameModeController.Instance.CurrentGameMode as WeaponMode; }
    }

    public float WeaponModeTimeFactor
    {
        get { return _weaponModeTimeFactor; }
        private set { _weaponModeTimeFactor = value; }
    }

    public override CommonMaterialPropertiesMap.SceneTypeMap.SceneMode SceneMode
    {
        get
        {
            return CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.WeaponMode;
        }
    }


    #endregion

    #region Methods

    protected override void Start()
    {
        base.Start();

        SoundController.Instance.OnEffectsVolumeChanged += OnEffectsVolumeChanged;
        _backgroundSound = SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Background,
            (int)SoundControllerProfile.BackgroundSounds.WeaponMode);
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
                (int)SoundControllerProfile.BackgroundSounds.WeaponMode);
        }

        if (_backgroundSound != null)
            _backgroundSound.setVolume(value);
    }

    private void CreateWeapon()
    {
        if (Profile.WeaponType == null)
            return;

        // Scoring is locked only around the spawn call.
        Scoring.Instance.LockState = true;
        var weapon = Weapon.SpawnWeapon(Profile.WeaponType, Global.Instance.Character, true);
        Scoring.Instance.LockState = false;
        if (weapon != null)
            weapon.InfinityHits = true;
    }

    public override void Erase()
    {
        if (_backgroundSound != null)
            _backgroundSound.stop(STOP_MODE.ALLOWFADEOUT);

        WeaponModeTimeFactor = 1.0f;

        if (SoundController.Instance != null)
            SoundController.Instance.OnEffectsVolumeChanged -= OnEffectsVolumeChanged;

        MainCharacter character = Global.Instance.Character;

        if (character != null)
            character.DropWeapon(null, true);

        base.Erase();
    }

    protected override void Update()
    {
        base.Update();

        UpdateWeaponTimeFactor();
    }

    private void UpdateWeaponTimeFactor()
    {
        // The ramp runs only while this is the current mode and is skipped for a ramp time below
        // 0.0001, which also keeps the division below away from zero.
        if (Instance != this || Profile.IncreaseSpeedTime < 0.0001f)
            return;

        _timer += TimeWarpContoller.Instance.CharacterDeltaTime;

        _timer = Mathf.Clamp(_timer, 0, Profile.IncreaseSpeedTime);

        // Example: start 1, end 2, IncreaseSpeedTime 10 and 5 seconds elapsed give a factor of
        // 1.5. From 10 seconds on, the clamp holds it at 2.
        WeaponModeTimeFactor = Mathf.Lerp(Profile.StartSpeedFactor, Profile.EndSpeedFactor, _timer / Profile.IncreaseSpeedTime);
    }

    public override void Reset()
    {
        base.Reset();

        WeaponModeTimeFactor = 1.0f;
        // The factor goes back to 1 here and the ramp sets it again on the next Update.
        _timer = 0.0f;

        // The weapon is spawned on the next frame by the coroutine below.
        StartCoroutine(CreateWeaponDelayed());

        var combatSceneMap = CombatSceneGuiMap.Instance;
        combatSceneMap.HideSkills();
    }

    #endregion

    #region Coroutines

    private IEnumerator CreateWeaponDelayed()
    {
        yield return null;
        CreateWeapon();
    }

    #endregion
}
