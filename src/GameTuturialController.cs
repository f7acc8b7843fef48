using UnityEngine;

/// <summary>
/// Runs the tutorial of a level: the notes of its GameTutorialProfile one after another, each note
/// as a coroutine that asks for the next one when it is done. The controller exists only while a
/// level with a tutorial is played, so Instance is null everywhere else. The locks the game reads
/// are those of the current note; while a note holds the enemies the scene is darkened to the
/// profile's FadeLevel.
/// </summary>
public class GameTuturialController : MonoBehaviour
{
    public enum NoteType
    {
        Defeat,
        Enemy,
        HitEnemy,
        MainCharacter,
        Note,
        HitRangeNote,
        Health,
        HitBlocker,
        HelloFlipper,
        GoodbyeFlipper,
        Projectile,
        Weapon,
        Subboss,
        NotificationNote,
        WeaponRangeNote
    }

    private const string TutorialCompleteKey = "TutorialComplete";

    private GameTutorialProfile _profile;
    private TutorialNoteBase _currentNote;
    private Coroutine _noteCoroutine;
    private int _noteIndex = -1;
    private bool _isFaded;

    public static GameTuturialController Instance { get; private set; }

    /// <summary>
    /// Kept in the encrypted prefs, so the start screen sends a new player to the tutorial once.
    /// </summary>
    public static bool IsTutorialComplete
    {
        get { return EncryptedPlayerPrefs.GetObject(TutorialCompleteKey, false); }
        set { EncryptedPlayerPrefs.SetObject(TutorialCompleteKey, value); }
    }

    /// <summary>
    /// True from StartTutorial until the last note is done.
    /// </summary>
    public bool IsRunning
    {
        get { return _noteIndex >= 0 && _profile != null && _noteIndex < _profile.Notes.Count; }
    }

    public bool IsEnemiesLocked
    {
        get { return _currentNote != null && _currentNote.IsEnemiesLocked; }
    }

    public bool IsLeftTouchLocked
    {
        get { return _currentNote != null && _currentNote.IsLeftTouchLocked; }
    }

    public bool IsRightTouchLocked
    {
        get { return _currentNote != null && _currentNote.IsRightTouchLocked; }
    }

    public bool HighlightHitRange
    {
        get { return _currentNote != null && _currentNote.HighlightHitRange; }
    }

    public bool DisableFlipperHitPrediction
    {
        get { return _currentNote != null && _currentNote.DisableFlipperHitPrediction; }
    }

    /// <summary>
    /// Called for every level that starts. A level without a tutorial removes the controller; a
    /// level with one gets it on the host, ready for StartTutorial.
    /// </summary>
    public static void Init(GameObject host, GameTutorialProfile profile)
    {
        if (profile == null)
        {
            if (Instance != null)
            {
                var controller = Instance;
                controller.Reset();
                Instance = null;
                Destroy(controller);
            }
            return;
        }

        var tutorial = host.GetComponent<GameTuturialController>();
        if (tutorial == null)
        {
            tutorial = host.AddComponent<GameTuturialController>();
        }
        tutorial.Reset();
        tutorial._profile = profile;
        Instance = tutorial;
    }

    /// <summary>
    /// Starts the notes from the first one; the HUD parts the tutorial shows step by step are
    /// hidden until then.
    /// </summary>
    public void StartTutorial()
    {
        Reset();
        TutorialGuiDisabler.SetAllHidden(true);
        IterateNote();
    }

    /// <summary>
    /// Called by the current note once it is done and stopped; its coroutine ends by itself. After
    /// the last note no note runs and nothing is locked any more.
    /// </summary>
    public void IterateNote()
    {
        _currentNote = null;
        _noteCoroutine = null;

        while (++_noteIndex < _profile.Notes.Count)
        {
            // A config whose type has no note class is skipped.
            var note = TutorialNoteBase.CreateNote(_profile.Notes[_noteIndex]);
            if (note == null)
            {
                continue;
            }

            _currentNote = note;
            note.Execute();
            var coroutine = StartCoroutine(note.Enumerator);
            // A note done at its first step has already started the next one.
            if (_currentNote == note)
            {
                _noteCoroutine = coroutine;
            }
            return;
        }

        TutorialGuiDisabler.SetAllHidden(false);
    }

    /// <summary>
    /// Stops the running note; StartTutorial begins again from the first one.
    /// </summary>
    public void Reset()
    {
        StopCurrentNote();
        _noteIndex = -1;
        TutorialGuiDisabler.SetAllHidden(false);
    }

    /// <summary>
    /// Darkens the scene when the enemies are held and lightens it when they go on, over the
    /// profile's fade durations.
    /// </summary>
    private void Update()
    {
        var isLocked = IsEnemiesLocked;
        if (isLocked == _isFaded || CombatCamera.Instance == null)
        {
            return;
        }

        _isFaded = isLocked;
        if (isLocked)
        {
            CombatCamera.Instance.FadeIn(0, _profile.FadeLevel, _profile.FadeInDuration, LevelBackgroundProfile.Layer.LayerType.WingsOfThePoenix);
        }
        else
        {
            CombatCamera.Instance.FadeOut(_profile.FadeOutDuration, LevelBackgroundProfile.Layer.LayerType.WingsOfThePoenix);
        }
    }

    private void StopCurrentNote()
    {
        var note = _currentNote;
        if (note == null)
        {
            return;
        }

        _currentNote = null;
        note.Break = true;
        if (_noteCoroutine != null)
        {
            StopCoroutine(_noteCoroutine);
            _noteCoroutine = null;
        }
        note.Stop();
    }

    private void OnDestroy()
    {
        StopCurrentNote();
        TutorialGuiDisabler.SetAllHidden(false);
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
