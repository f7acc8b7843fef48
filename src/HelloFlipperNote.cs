using System.Collections;
using System.Linq;

/// <summary>
/// Introduces an enemy that flips over the hero: once one is within the hero's reach the enemies
/// stop, after AppearTime its bubble and a finger on its side show and only that side can be
/// tapped. The tap lets the fight go on, and the step ends when the enemy has flipped. Meanwhile a
/// tap on the far side is not turned into a hit on the flipper in advance.
/// </summary>
public class HelloFlipperNote : TutorialNoteBase
{
    private MainCharacter _character;
    private Enemy _flipper;
    private bool _lockGame;
    private bool _lockLeftHit;
    private bool _lockRightHit;
    private bool _isFlipped;

    public HelloFlipperNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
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
            while (_flipper == null)
            {
                if (Break)
                {
                    yield break;
                }
                yield return null;
                _flipper = _character.AllInteractiveObjectsInHitFullRange.OfType<Enemy>().FirstOrDefault(IsFlipper);
            }

            _lockGame = true;
            _lockLeftHit = _lockRightHit = true;
            _flipper.OnFlipComplete += OnFlipComplete;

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

            // A flipper killed before it flips ends the step too.
            while (!_isFlipped && !_flipper.IsDead)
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
        _character = Global.Instance.Character;
    }

    public override void Stop()
    {
        DestroyTutorialBubble();
        DestroyFinger();
        if (_character != null)
        {
            _character.OnTouchEvent -= OnTouch;
        }
        if (_flipper != null)
        {
            _flipper.OnFlipComplete -= OnFlipComplete;
        }
    }

    /// <summary>
    /// An enemy that has a flip among the actions it has still to do.
    /// </summary>
    private static bool IsFlipper(Enemy enemy)
    {
        return !enemy.IsDead && enemy.Actions != null &&
               enemy.Actions.Skip(enemy.CurrentActionIdx).Any(action => action is EnemyActionFlip);
    }

    private void OnTouch(UnitBase.Side side)
    {
        _character.OnTouchEvent -= OnTouch;
        _lockGame = false;
        _lockLeftHit = _lockRightHit = false;
        DestroyFinger();
    }

    private void OnFlipComplete()
    {
        _isFlipped = true;
    }
}
