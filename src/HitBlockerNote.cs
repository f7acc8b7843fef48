using System.Collections;
using System.Linq;

/// <summary>
/// Teaches beating an enemy that blocks: once an enemy about to block is within the hero's reach
/// the enemies stop, after AppearTime its bubble and a finger on its side show and only that side
/// can be tapped. The first tap lets the fight go on, and the step ends when the blocker is killed.
/// </summary>
public class HitBlockerNote : TutorialNoteBase, IInteractiveObjectListener
{
    protected MainCharacter _character;
    private Enemy _blocker;
    private bool _lockGame;
    private bool _lockLeftHit;
    private bool _lockRightHit;
    private bool _isKilled;

    public HitBlockerNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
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

    public override IEnumerator Enumerator
    {
        get
        {
            while (_blocker == null)
            {
                if (Break)
                {
                    yield break;
                }
                yield return null;
                _blocker = FindTarget();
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

            var orientation = _character.GetOrientationTo(_blocker);
            _lockLeftHit = orientation != UnitBase.Side.Left;
            _lockRightHit = orientation != UnitBase.Side.Right;
            CreateTutorialBubble(_blocker.transform);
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
        if (interactiveObject == _blocker)
        {
            _isKilled = true;
        }
    }

    public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject)
    {
        if (interactiveObject == _blocker)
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

    /// <summary>
    /// The enemy the step is about, once one is within the hero's reach: one about to block.
    /// </summary>
    protected virtual Enemy FindTarget()
    {
        return _character.AllInteractiveObjectsInHitFullRange.OfType<Enemy>().FirstOrDefault(IsBlocker);
    }

    /// <summary>
    /// An enemy whose next action is a block.
    /// </summary>
    private static bool IsBlocker(Enemy enemy)
    {
        return !enemy.IsDead && enemy.Actions != null && enemy.CurrentActionIdx < enemy.Actions.Count &&
               enemy.Actions[enemy.CurrentActionIdx] is EnemyActionBlock;
    }

    private void OnTouch(UnitBase.Side side)
    {
        _character.OnTouchEvent -= OnTouch;
        _lockGame = false;
        _lockLeftHit = _lockRightHit = false;
        DestroyFinger();
    }
}
