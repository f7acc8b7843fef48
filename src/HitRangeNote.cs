using UnityEngine;

/// <summary>
/// Explains the hit zones: both zones are highlighted while the hit range note, with the step's
/// message, is shown next to them.
/// </summary>
public class HitRangeNote : Note
{
    private GameObject _hitRangeNote;
    private bool _isShown;

    public HitRangeNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    {
    }

    public override bool HighlightHitRange
    {
        get { return _isShown || base.HighlightHitRange; }
    }

    public override void Stop()
    {
        base.Stop();
        _isShown = false;
        if (_hitRangeNote != null)
        {
            NGUITools.Destroy(_hitRangeNote);
            _hitRangeNote = null;
        }
    }

    protected override void Show()
    {
        _isShown = true;
        _hitRangeNote = CombatSceneGuiMap.Instance.CreateTutorialHitRangeNote();
        if (_hitRangeNote == null)
        {
            return;
        }

        var text = _hitRangeNote.GetComponentInChildren<TutorialGuiNote>();
        if (text != null)
        {
            text.SetTextKey(NoteConfig.MessageKey);
        }
    }
}
