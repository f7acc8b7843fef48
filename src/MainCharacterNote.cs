/// <summary>
/// Introduces the hero: the step's message shows in a bubble over the hero.
/// </summary>
public class MainCharacterNote : Note
{
    public MainCharacterNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    {
    }

    public override void Stop()
    {
        base.Stop();
        DestroyTutorialBubble();
    }

    protected override void Show()
    {
        CreateTutorialBubble(Global.Instance.Character.transform);
    }
}
