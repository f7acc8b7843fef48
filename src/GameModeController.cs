/*
 * Keeps the single active game mode component on this object and switches it from a profile.
 * SetGameMode erases the old mode, creates a new one from the profile and hands it the current
 * level. It then applies the mode's scene mode one frame later through a coroutine. The profile
 * that last started a mode is kept, so Reset can apply it again.
 */
using System.Collections;
using JetBrains.Annotations;
using MasterGame;
using UnityEngine;

public class GameModeController : MonoBehaviour
{
    #region Fields

    private GameModeProfileBase _lastProfile;
    private Coroutine _resetMaterialsCoroutine;
    private CommonMaterialPropertiesMap.SceneTypeMap.SceneMode? _oldSceneMode;

    #endregion

    #region Properties

    [NotNull]
    public static GameModeController Instance { get; private set; }

    public AbstractGameMode CurrentGameMode { get; private set; }

    #endregion

    #region Methods

    private void Awake()
    {
        Instance = this;
    }

    public void Reset()
    {
        SetSceneMode(CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.Basic, true);
        SetGameMode(_lastProfile, true);
    }

    public void SetGameMode(GameModeProfileBase modeProfile, bool startGameMode)
    {
        // Outside survival, once a started mode is on record, this call only resets the current
        // mode and ignores the profile it was given.
        if (!Global.Instance.IsSurvival && _lastProfile != null)
        {
            CurrentGameMode.Reset();
            return;
        }

        RemoveGameMode();

        if (modeProfile != null)
            CurrentGameMode = modeProfile.CreateAndAttachMode(gameObject);

        if (CurrentGameMode != null)
        {
            CurrentGameMode.IsStartGameMode = startGameMode;
            CurrentGameMode.SetLevel(Global.Instance.CurrentLevel);
        }
        else
        {
            // With no mode attached, the combat GUI is put back to its default state.
            var combatSceneMap = CombatSceneGuiMap.Instance;
            combatSceneMap.SetHealthGui(true);
            combatSceneMap.HideBossGui();
            combatSceneMap.SetTimedModeGui(false);
            combatSceneMap.ShowSkills();
        }

        // Only a started mode is remembered; RemoveGameMode cleared the previous value.
        if (startGameMode && CurrentGameMode != null)
            _lastProfile = modeProfile;

        SetSceneMode(CurrentGameMode == null ? CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.Basic : CurrentGameMode.SceneMode, startGameMode);

        FXBloodSpawner.OnGameModeChanged();
    }

    private void RemoveGameMode()
    {
        _lastProfile = null;

        if (CurrentGameMode != null)
        {
            CurrentGameMode.Erase();

            Destroy(CurrentGameMode);

            CurrentGameMode = null;
        }
    }

    private void SetSceneMode(CommonMaterialPropertiesMap.SceneTypeMap.SceneMode sceneMode, bool forced = false)
    {
        // The null check lets the first call through. After that, an unchanged scene mode is
        // skipped unless forced.
        if (_oldSceneMode == sceneMode && _oldSceneMode != null && !forced)
            return;

        // Stopping the pending coroutine means only the latest request takes effect.
        if (_resetMaterialsCoroutine != null)
            StopCoroutine(_resetMaterialsCoroutine);

        _oldSceneMode = sceneMode;

        // The argument is used only by the repeat check above. The value actually applied comes
        // from CurrentGameMode, or Basic when there is none.
        _resetMaterialsCoroutine = StartCoroutine(SetSceneModeCoroutine(CurrentGameMode == null ? CommonMaterialPropertiesMap.SceneTypeMap.SceneMode.Basic : CurrentGameMode.SceneMode));
    }

    private IEnumerator SetSceneModeCoroutine(CommonMaterialPropertiesMap.SceneTypeMap.SceneMode sceneMode)
    {
        yield return null;
        MaterialController.Instance.CurrentSceneMode = sceneMode;
    }

    #endregion
}
