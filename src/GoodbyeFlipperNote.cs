using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Finishes the enemy that flipped: the nearest enemy within the hero's reach is pointed at, the
/// enemies stop, after AppearTime its bubble and a finger on its side show and only that side can
/// be tapped. The tap lets the fight go on, and the step ends when that enemy is killed. Meanwhile
/// a tap on the far side is not turned into a hit on a flipper in advance.
/// </summary>
public class GoodbyeFlipperNote : TutorialNoteBase, IInteractiveObjectListener
{
    private MainCharacter _character;
    private Enemy _flipper;
    private bool _lockGame;
    private bool _lockLeftHit;
    private bool _lockRightHit;
    private bool _isKilled;

    public GoodbyeFlipperNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    {
    }

    public override bool IsLeftTouchLocked
    {
        get { return _lockLeftHit; }
    }

    public override bool IsRightTouchLocked
    {
        get { return _lockRightHit; }
    }

    public override bool IsEnemiesLocked
    {
        get { return _lockGame; }
    }

    public override bool DisableFlipperHitPrediction
    {
        get { return true; }
    }

    public override IEnumerator Enumerator
    {
        get
        {
            // The enemy that has just flipped over the hero is the one standing closest to him.
            while (_flipper == null)
            {
                if (Break)
                {
                    yield break;
                }
                yield return null;
                _flipper = _character.AllInteractiveObjectsInHitFullRange.OfType<Enemy>()
                                     .Where(e => !e.IsDead)
                                     .OrderBy(e => Mathf.Abs(e.Pos.x - _character.Pos.x))
                                     .FirstOrDefault();
            }

            _lockGame = true;
            _lockLeftHit = _lockRightHit = true;

            var timer = Timer(NoteConfig.AppearTime);
            while (timer.MoveNext())
            {
                yield return timer.Current;
            }
            if (Break)
            {
                yield break;
            }

            var orientation = _character.GetOrientationTo(_flipper);
            _lockLeftHit = orientation != UnitBase.Side.Left;
            _lockRightHit = orientation != UnitBase.Side.Right;
            CreateTutorialBubble(_flipper.transform);
            CreateFinger(orientation);
            // OnTouchEvent is raised only for a side that is not locked.
            _character.OnTouchEvent += OnTouch;

            while (!_isKilled)
            {
                if (Break)
                {
                    yield break;
                }
                yield return null;
            }

            _lockGame = false;
            _lockLeftHit = _lockRightHit = false;

            IterateNextNote();
        }
    }

    public override void Execute()
    {
        base.Execute();
        InteractiveObjectListener.AddInteractiveObjectListener(this);
        _character = Global.Instance.Character;
    }

    public override void Stop()
    {
        DestroyTutorialBubble();
        DestroyFinger();
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        if (_character != null)
        {
            _character.OnTouchEvent -= OnTouch;
        }
    }

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        if (interactiveObject == _flipper)
        {
            _isKilled = true;
        }
    }

    public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject)
    {
        if (interactiveObject == _flipper)
        {
            _isKilled = true;
        }
    }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
    }

    private void OnTouch(UnitBase.Side side)
    {
        _character.OnTouchEvent -= OnTouch;
        _lockGame = false;
        _lockLeftHit = _lockRightHit = false;
        DestroyFinger();
    }
}
