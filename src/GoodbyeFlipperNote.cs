using System.Linq;
using UnityEngine;

/// <summary>
/// Finishes the enemy that flipped: the nearest enemy within the hero's reach is pointed at, the
/// enemies stop, after AppearTime its bubble and a finger on its side show and only that side can
/// be tapped. The tap lets the fight go on, and the step ends when that enemy is killed. Meanwhile
/// a tap on the far side is not turned into a hit on a flipper in advance.
/// </summary>
public class GoodbyeFlipperNote : HitBlockerNote
{
    public GoodbyeFlipperNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    {
    }

    public override bool DisableFlipperHitPrediction
    {
        get { return true; }
    }

    // The enemy that has just flipped over the hero is the one standing closest to him.
    protected override Enemy FindTarget()
    {
        return _character.AllInteractiveObjectsInHitFullRange.OfType<Enemy>()
                         .Where(e => !e.IsDead)
                         .OrderBy(e => Mathf.Abs(e.Pos.x - _character.Pos.x))
                         .FirstOrDefault();
    }
}
