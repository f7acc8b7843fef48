using System.Collections;
using UnityEngine;

/// <summary>
/// Sends the player to fight on their own: after AppearTime the note's text shows for
/// HoldDuration, and the step ends once the level's objectives are met, that is, no enemy is left
/// alive. The step's locks apply only while the text shows, so the fight can go on.
/// </summary>
public class DefeatNote : TutorialNoteBase
{
    private bool _isShown;

    public DefeatNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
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
            var timer = Timer(NoteConfig.AppearTime);
            while (timer.MoveNext())
            {
                yield return timer.Current;
            }
            if (Break)
            {
                yield break;
            }

            _isShown = true;
            CreateNote();
            timer = Timer(NoteConfig.HoldDuration);
            while (timer.MoveNext())
            {
                yield return timer.Current;
            }
            _isShown = false;
            DestroyNote();
            if (Break)
            {
                yield break;
            }

            while (!Global.Instance.IsLevelObjectivesComplete)
            {
                if (Break)
                {
                    yield break;
                }
                yield return new WaitForSeconds(0.1f);
            }

            IterateNextNote();
        }
    }

    public override void Stop()
    {
        _isShown = false;
        DestroyNote();
    }
}
