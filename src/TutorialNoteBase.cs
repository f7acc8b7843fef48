/*
 * Base class for a tutorial step. CreateNote builds the concrete step from its config's NoteType.
 * Subclasses supply an Enumerator coroutine and may override Execute and Stop, and a step ends by
 * calling IterateNextNote, which runs Stop and asks the tutorial controller for the next step. The
 * lock properties default to config values, and subclasses override them with their own flags.
 * Break lets wait loops end early, and the helpers create and remove the step's bubble, note and
 * pointing finger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class TutorialNoteBase
{
    private TutorialBubble _bubble;
    protected TutorialNoteBase(GameTutorialProfile.NoteConfig noteConfig)
    {
        this.NoteConfig = noteConfig;
    }

    public GameTutorialProfile.NoteConfig NoteConfig { get; private set; }

    public virtual bool IsLeftTouchLocked
    {
        get { return NoteConfig != null && NoteConfig.LockInput; }
    }

    public virtual bool IsRightTouchLocked
    {
        get { return NoteConfig != null && NoteConfig.LockInput; }
    }

    public virtual bool IsEnemiesLocked
    {
        get { return NoteConfig.LockGame; }
    }

    public virtual bool HighlightHitRange
    {
        get { return NoteConfig.highlightHitRange; }
    }

    public virtual bool DisableFlipperHitPrediction { get { return false; } }

    /// <summary>
    /// Public so callers can set it. Timer and the subclass wait loops check it and end their
    /// coroutine.
    /// </summary>
    public bool Break;
    /// <summary>
    /// Each of these holds only the most recently created object, and that is the one the matching
    /// Destroy method removes.
    /// </summary>
    private TutorialGuiNote _note;
    private GameObject _finger;

    public virtual void Execute()
    {
        if (NoteConfig.NextHitCritical)
        {
            
            CriticalDeathController.Instance.NextHitCritical = true;
        }
    }

    public virtual void Stop()
    {
    }

    /// <summary>
    /// Maps the config's NoteType to a concrete step; an unlisted type returns null.
    /// </summary>
    public static TutorialNoteBase CreateNote(GameTutorialProfile.NoteConfig noteConfig)
    {
        switch (noteConfig.NoteType)
        {
            case GameTuturialController.NoteType.Defeat:
                return new DefeatNote(noteConfig);
            case GameTuturialController.NoteType.Enemy:
                return new EnemyNote(noteConfig);
            case GameTuturialController.NoteType.HitEnemy:
                return new HitEnemyNote(noteConfig);
            case GameTuturialController.NoteType.MainCharacter:
                return new MainCharacterNote(noteConfig);
            case GameTuturialController.NoteType.Note:
                return new Note(noteConfig);
            case GameTuturialController.NoteType.HitRangeNote:
                return new HitRangeNote(noteConfig);
            case GameTuturialController.NoteType.Health:
                return new HealthNote(noteConfig);
            case GameTuturialController.NoteType.HitBlocker:
                return new HitBlockerNote(noteConfig);
            case GameTuturialController.NoteType.HelloFlipper:
                return new HelloFlipperNote(noteConfig);
            case GameTuturialController.NoteType.GoodbyeFlipper:
                return new GoodbyeFlipperNote(noteConfig);
            case GameTuturialController.NoteType.Projectile:
                return new ProjectileNote(noteConfig);
            case GameTuturialController.NoteType.Weapon:
                return new WeaponNote(noteConfig);
            case GameTuturialController.NoteType.Subboss:
                return new SubbossNote(noteConfig);
            case GameTuturialController.NoteType.NotificationNote:
                return new NotificationNote(noteConfig);
            case GameTuturialController.NoteType.WeaponRangeNote:
                return new WeaponRangeNote(noteConfig);
        }
        return null;
    }

    public abstract IEnumerator Enumerator { get; }

    /// <summary>
    /// Counts down only frame time that passes while the game is not paused, so a pause freezes the
    /// wait. For example, 2 s at 60 fps takes about 120 unpaused frames. Break ends it early, and
    /// since callers drive it through MoveNext, they continue as if it had finished.
    /// </summary>
    protected IEnumerator Timer(float timer)
    {
        while (timer > 0)
        {
            if (Break)
            {
                yield break;
            }
            if (!Global.Instance.GamePause)
            {
                timer -= Time.deltaTime;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Stop runs first so the step's GUI is cleaned up before the controller moves on. With no
    /// controller instance, only the cleanup happens.
    /// </summary>
    protected void IterateNextNote()
    {
        Stop();
        if (GameTuturialController.Instance != null)
        {
            GameTuturialController.Instance.IterateNote();
        }
    }

    /// <summary>
    /// Creates a bubble with the config's message and a bottom arrow for the given parent.
    /// </summary>
    protected void CreateTutorialBubble(Transform parent)
    {
        CreateTutorialBubble(parent, NoteConfig.MessageKey, TutorialBubble.ArrowOrientation.Bottom);
    }

    protected TutorialBubble CreateTutorialBubble(Transform parent, string message, TutorialBubble.ArrowOrientation orientation, UIWidget guiParent = null)
    {
        _bubble = CombatSceneGuiMap.Instance.CreateTutorialBubble(parent, orientation, message, guiParent);
        return _bubble;
    }

    /// <summary>
    /// Attaches a bubble to the health GUI element found among the tutorial GUI disablers and moves
    /// it to a fixed local offset. It returns without further action if the disabler, its widget or
    /// the bubble widget is missing.
    /// </summary>
    protected void CreateHealthBubble()
    {
        var guiDisabler = TutorialGuiDisabler.TutorialGuiDisablers.FirstOrDefault(x => x.Type == TutorialGuiDisabler.GuiType.Health);
        if (guiDisabler == null)
        {
            return;
        }

        var guiParent = guiDisabler.GetComponent<UIWidget>();

        if (guiParent == null)
        {
           return;
        }

        _bubble = CombatSceneGuiMap.Instance.CreateTutorialBubble(null, TutorialBubble.ArrowOrientation.Bottom, NoteConfig.MessageKey, guiParent);
        var tutorialBubbleWidget = _bubble.GetComponent<UIWidget>();

        if (tutorialBubbleWidget == null)
        {
            return;
        }

        var bubblePosition = new Vector3(0, 159, 0);
        tutorialBubbleWidget.transform.localPosition = bubblePosition;
    }

    protected void DestroyTutorialBubble()
    {
        if (_bubble == null)
        {
            return;
        }
        NGUITools.Destroy(_bubble.gameObject);
        _bubble = null;
    }

    protected void CreateNote()
    {
        CreateNote(NoteConfig.MessageKey);
    }

    /// <summary>
    /// When the GUI map returns no note, _note stays null and no text is set.
    /// </summary>
    protected void CreateNote(string message)
    {
        _note = CombatSceneGuiMap.Instance.CreateTutorialGuiNote();
        if (_note == null)
        {
            return;
        }
        _note.SetTextKey(message);
    }

    /// <summary>
    /// Repeated calls do nothing after the first.
    /// </summary>
    protected void DestroyNote()
    {
        if (_note == null)
        {
            return;
        }
        NGUITools.Destroy(_note.gameObject);
        _note = null;
    }

    protected void CreateFinger(UnitBase.Side side)
    {
        _finger = CombatSceneGuiMap.Instance.CreateTutorialFinger(side);
    }

    protected void DestroyFinger()
    {
        if (_finger == null)
        {
            return;
        }

        NGUITools.Destroy(_finger);
        _finger = null;
    }
}
