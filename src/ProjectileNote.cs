/*
 * Tutorial step that waits for a projectile to appear and come within the character's full hit
 * range. It then freezes enemies, allows touch only on the projectile's side and points at it
 * until a projectile is killed. Execute must run before the Enumerator, because it caches the
 * character and registers this object for kill events. Stop, reached through IterateNextNote,
 * removes the GUI and the listener.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class ProjectileNote : TutorialNoteBase, IInteractiveObjectListener
{
    private MainCharacter _character;
    private Projectile _projectile;
    private bool _lockEnemy;
    private bool _lockRightHit;
    private bool _lockLeftHit;
    /// <summary>
    /// Cleared by OnInteractiveObjectKilled for any Projectile, not only the one tracked here.
    /// </summary>
    private bool _waitForKill = true;

    public ProjectileNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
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
        get { return _lockEnemy; }
    }

    public override IEnumerator Enumerator
    {
        get
        {
            while (_projectile == null)
            {
                if (Break)
                {
                    yield break;
                }
                yield return null;
                // The search runs after the yield, so the first lookup happens one frame after the
                // step starts.
                _projectile = UnityEngine.Object.FindObjectOfType<Projectile>();
            }

            _lockLeftHit = false;
            _lockRightHit = false;

            while (!_character.AllInteractiveObjectsInHitFullRange.Any(x => x is Projectile))
            {
                if (Break)
                {
                    yield break;
                }
                yield return null;
            }

            yield return null;

            // Unity's null check also catches a projectile destroyed during the extra frame; in
            // that case the step advances with no prompt.
            if (_projectile != null)
            {
                _lockEnemy = true;

                var orientation = _character.GetOrientationTo(_projectile);
                // Each flag locks the side the projectile is not on. For example, a projectile on
                // the Left leaves left open and locks right.
                _lockLeftHit = orientation != UnitBase.Side.Left;
                _lockRightHit = orientation != UnitBase.Side.Right;
                CreateNote();
                CreateFinger(orientation);

                while (_waitForKill)
                {
                    if (Break)
                    {
                        yield break;
                    }
                    yield return new WaitForSeconds(0.05f);
                }
            }

            IterateNextNote();
        }
    }

    public override void Execute()
    {
        InteractiveObjectListener.AddInteractiveObjectListener(this);
        _character = Global.Instance.Character;
    }

    public override void Stop()
    {
        DestroyNote();
        DestroyFinger();
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
    }

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        if (interactiveObject is Projectile)
        {
            _waitForKill = false;
        }

    }

    public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {

    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {

    }
}
