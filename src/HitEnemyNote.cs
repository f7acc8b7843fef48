using System.Collections;
using System.Linq;

/// <summary>
/// Teaches the hit: once an enemy is within the hero's reach the enemies stop, after AppearTime
/// the note and a finger on the enemy's side show and only that side can be tapped. The step ends
/// when the enemy is hurt or killed.
/// </summary>
public class HitEnemyNote : TutorialNoteBase, IInteractiveObjectListener
{
    private MainCharacter _character;
    private Enemy _enemy;
    private bool _lockGame;
    private bool _lockLeftHit;
    private bool _lockRightHit;
    private bool _isHit;

    public HitEnemyNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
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
            while (_enemy == null)
            {
                if (Break)
                {
                    yield break;
                }
                yield return null;
                _enemy = _character.AllInteractiveObjectsInHitFullRange.OfType<Enemy>().FirstOrDefault(e => !e.IsDead);
            }

            _lockGame = true;
            // Both sides stay locked until the finger shows.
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

            var orientation = _character.GetOrientationTo(_enemy);
            _lockLeftHit = orientation != UnitBase.Side.Left;
            _lockRightHit = orientation != UnitBase.Side.Right;
            CreateNote();
            CreateFinger(orientation);

            while (!_isHit)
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

    /// <summary>
    /// The Enumerator reads _character, so this runs first. The listener added here is removed in
    /// Stop.
    /// </summary>
    public override void Execute()
    {
        base.Execute();
        InteractiveObjectListener.AddInteractiveObjectListener(this);
        _character = Global.Instance.Character;
    }

    public override void Stop()
    {
        DestroyNote();
        DestroyFinger();
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
    }

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        if (interactiveObject == _enemy)
        {
            _isHit = true;
        }
    }

    public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject)
    {
        if (interactiveObject == _enemy)
        {
            _isHit = true;
        }
    }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
        if (interactiveObject == _enemy)
        {
            _isHit = true;
        }
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
    }
}
