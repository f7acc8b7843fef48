/*
 * Tutorial note that appears after AppearTime, waits 0.4 s, then lets the hit range resize at
 * speed 0.6 for HoldDuration before advancing. Stop sets the resize speed to 100.
 */
using System.Collections;
using UnityEngine;

public class WeaponRangeNote : Note
{
    private const float RangeResizeDelay = 0.4f;
    public WeaponRangeNote(GameTutorialProfile.NoteConfig config) : base(config)
    {
    }

    public override IEnumerator Enumerator
    {
        get
        {
            // Break ends each Timer early but not the sequence, so the note, the resize and
            // IterateNextNote still run.
            var timer = Timer(NoteConfig.AppearTime);
            while (timer.MoveNext())
            {
                yield return timer.Current;
            }

            CreateNote();
            timer = Timer(RangeResizeDelay);
            while (timer.MoveNext())
            {
                yield return timer.Current;
            }
            CombatSceneGuiMap.Instance.HitRangeResizeSpeed = 0.6f;

            timer = Timer(NoteConfig.HoldDuration);
            while (timer.MoveNext())
            {
                yield return timer.Current;
            }

            IterateNextNote();
        }
    }

    public override void Execute()
    {
        base.Execute();
    }

    public override void Stop()
    {
        base.Stop();
        CombatSceneGuiMap.Instance.HitRangeResizeSpeed = 100f;
    }
}
