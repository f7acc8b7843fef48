using System.Collections;
using System.Linq;

/// <summary>
/// Introduces an enemy: once the first enemy is on the scene and AppearTime has passed, the step's
/// message shows in a bubble over it. The step's locks apply only while the bubble shows, so the
/// enemy can come on first.
/// </summary>
public class EnemyNote : Note
{
    private Enemy _enemy;
    private bool _isShown;

    public EnemyNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    {
    }

    public override bool IsEnemiesLocked
    {
        get { return _isShown && base.IsEnemiesLocked; }
    }

    public override bool IsLeftTouchLocked
    {
        get { return _isShown && base.IsLeftTouchLocked; }
    }

    public override bool IsRightTouchLocked
    {
        get { return _isShown && base.IsRightTouchLocked; }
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
                _enemy = Global.Instance.Character.AllActiveInteractiveObjects.OfType<Enemy>().FirstOrDefault(e => !e.IsDead);
            }

            // Then the message step itself.
            var steps = base.Enumerator;
            while (steps.MoveNext())
            {
                yield return steps.Current;
            }
        }
    }

    public override void Stop()
    {
        base.Stop();
        _isShown = false;
        DestroyTutorialBubble();
    }

    protected override void Show()
    {
        _isShown = true;
        CreateTutorialBubble(_enemy.transform);
    }
}
