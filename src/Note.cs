using System.Collections;

/// <summary>
/// A message step: after AppearTime the note's text shows. It stays for HoldDuration or, with
/// WaitForTouch, until the player taps either side, even a locked one; then the next step starts.
/// Steps that point at something show it in place of the text.
/// </summary>
public class Note : TutorialNoteBase, IInputListener
{
    private bool _isTouched;

    public Note(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    {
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

            Show();

            var hold = Hold();
            while (hold.MoveNext())
            {
                yield return hold.Current;
            }
            if (Break)
            {
                yield break;
            }

            IterateNextNote();
        }
    }

    public override void Stop()
    {
        DestroyNote();
        if (Global.Instance != null)
        {
            Global.Instance.RemoveInputListener(this);
        }
    }

    public void OnTouch(UnitBase.Side side)
    {
        _isTouched = true;
    }

    protected virtual void Show()
    {
        CreateNote();
    }

    /// <summary>
    /// Waits HoldDuration, or with WaitForTouch for the next tap. Break ends it early.
    /// </summary>
    protected IEnumerator Hold()
    {
        if (!NoteConfig.WaitForTouch)
        {
            var timer = Timer(NoteConfig.HoldDuration);
            while (timer.MoveNext())
            {
                yield return timer.Current;
            }
            yield break;
        }

        _isTouched = false;
        Global.Instance.AddInputListener(this);
        while (!_isTouched && !Break)
        {
            yield return null;
        }
        Global.Instance.RemoveInputListener(this);
    }
}
