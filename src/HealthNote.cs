/// <summary>
/// Introduces the health bar: the bar is shown, if the tutorial hid it, and the step's message
/// shows in a bubble on it.
/// </summary>
public class HealthNote : Note
{
    public HealthNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    {
    }

    public override void Stop()
    {
        base.Stop();
        DestroyTutorialBubble();
    }

    protected override void Show()
    {
        foreach (var disabler in TutorialGuiDisabler.TutorialGuiDisablers)
        {
            if (disabler.Type == TutorialGuiDisabler.GuiType.Health)
            {
                disabler.IsHidden = false;
            }
        }

        CreateHealthBubble();
    }
}
