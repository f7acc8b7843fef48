/*
 * Enemy action with two branches. When the kill-flippers buff is active, the enemy blocks.
 * Otherwise the enemy flips into a random state and a matching block sound plays. In both cases
 * the character then attacks, both units get a motion effect, and the action returns false.
 */
using UnityEngine;

public class EnemyActionFlip : EnemyActionBase
{
    /// <summary>
    /// Shared by every instance, so two consecutive flips never pick the same state, whichever
    /// enemies perform them.
    /// </summary>
    private static Unit.FlipState _lastFlipState = Unit.FlipState.Top;

    public override bool DoAction(MainCharacter character, Unit enemy)
    {
        var chr = character as MainCharacter;
        var e = enemy as Unit;

        if (AbstractBuff.IsCanKillFlippersAny)
        {
            if (e != character)
                e.Block(chr);
        }
        else
        {
            Unit.FlipState state;
            do
            {
                // Range(1, 1000) yields 1 to 999, so modulo 3 gives 0, 1 or 2; the loop rerolls
                // until the result differs from the last state.
                state = (Unit.FlipState)(UnityEngine.Random.Range(1, 1000) % 3);
            }
            while (_lastFlipState == state);

            e.Flip(chr, state);
            _lastFlipState = state;

            var enemyUnit = enemy as Enemy;
            if (e != enemy && enemyUnit != null)
            {
                enemyUnit.MainOrientation = enemyUnit.GetOrientationTo(character) == UnitBase.Side.Left ? UnitBase.Side.Right : UnitBase.Side.Left;
                enemyUnit.RotateToSide(enemyUnit.MainOrientation);
            }

            // A Top state plays the top-flip block sound; every other state plays the bottom-flip
            // sound.
            SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Block, state == Unit.FlipState.Top ? (int)SoundControllerProfile.BlockSounds.TopFlip : (int)SoundControllerProfile.BlockSounds.BottomFlip);
        }

        chr.Attack(e);

        var motionEffectController = MotionEffectController.Instance;
        motionEffectController.StartMotionEffect(chr.gameObject);
        motionEffectController.StartMotionEffect(e.gameObject);

        return false;
    }
}
