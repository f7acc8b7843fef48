/*
 * Tutorial step that teaches picking up a weapon. With both touches locked, it polls for a Weapon
 * every 0.1 s, then freezes enemies and waits AppearTime unpaused seconds. It then shows a bubble
 * on the weapon and a finger toward its side, and unlocks only that side's touch. It advances once
 * the character holds a weapon. Execute must run first, because it caches the character and sets
 * the hit-range resize speed to 0.
 */
using System;
using System.Collections;
using UnityEngine;

public class WeaponNote : TutorialNoteBase
{
    private Weapon _weapon;
    private MainCharacter _character;
    private bool _lockRightHit;
    private bool _lockLeftHit;
    private bool _lockGame;

    public WeaponNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    {
    }

    public override bool IsLeftTouchLocked
    {
        get { return _lockLeftHit; }
    }

    public override bool IsRightTouchLocked
    {
        get { return _lockRightHit; }
    }

    public override bool IsEnemiesLocked
    {
        get { return _lockGame; }
    }
    
    public override IEnumerator Enumerator
    {
        get
        {
            _lockRightHit = true;
            _lockLeftHit = true;
            while (_weapon == null)
            {
                if (Break)
                {
                    yield break;
                }
                yield return new WaitForSeconds(0.1f);
                _weapon = UnityEngine.Object.FindObjectOfType<Weapon>();
            }

            _lockGame = true;

            // Counted in fixed 0.05 s steps that are skipped while paused, so an AppearTime of 1
            // means 20 unpaused waits.
            var timer = NoteConfig.AppearTime;
            while (timer > 0)
            {
                if (Break)
                {
                    yield break;
                }
                if (!Global.Instance.GamePause)
                {
                    timer -= 0.05f;
                }
                yield return new WaitForSeconds(0.05f);
            }
            CreateTutorialBubble(_weapon.transform);
            var weaponOrientation = _character.GetOrientationTo(_weapon);
            CreateFinger(weaponOrientation);
            // Only the touch on the weapon's side stays open.
            _lockLeftHit = weaponOrientation != UnitBase.Side.Left;
            _lockRightHit = weaponOrientation != UnitBase.Side.Right;

            // Any weapon in the character's hand ends the wait, not only this one.
            while (_character.CurrentWeapon == null)
            {
                if (Break)
                {
                    yield break;
                }
                yield return new WaitForSeconds(0.05f);
            }
            _lockGame = false;

            IterateNextNote();
        }
    }

    public override void Execute()
    {
        CombatSceneGuiMap.Instance.HitRangeResizeSpeed = 0;
        _character = Global.Instance.Character;
    }

    public override void Stop()
    {
        DestroyTutorialBubble();
        DestroyFinger();
    }
}
