using System.Collections;
using UnityEngine;

/// <summary>
/// Tells something in passing: after AppearTime the step's message shows as a HUD notification,
/// which fades by itself, and after HoldDuration the next step starts.
/// </summary>
public class NotificationNote : TutorialNoteBase
{
    public NotificationNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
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

            CombatSceneGuiMap.Instance.ShowNotification(Localization.Get(NoteConfig.MessageKey), Color.white);

            timer = Timer(NoteConfig.HoldDuration);
            while (timer.MoveNext())
            {
                yield return timer.Current;
            }
            if (Break)
            {
                yield break;
            }

            IterateNextNote();
        }
    }
}
