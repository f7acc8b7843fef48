/*
 * Tutorial step for the sub-boss fight. It waits for a SubBoss and the BossGUI, then freezes play
 * and input while a note and a hit-range highlight are shown for HoldDuration unpaused seconds.
 * During that hold it keeps the hint scroll view's tween at its start, then releases everything
 * and plays the tween. Next, for the first hit hint on each side, it waits until that hint's
 * Arrows are active, shows a bubble, and lets only that side's touch through until the character
 * reports a touch.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class SubbossNote : TutorialNoteBase, IInteractiveObjectListener
{
    private SubBoss _subboss;
    private BossGUI _bossGui;
    
    private bool _lockLeftTouch;
    private bool _lockRightTouch;
    private bool _lockGame;

    public SubbossNote(GameTutorialProfile.NoteConfig noteConfig) : base(noteConfig)
    {
    }

    public override bool IsLeftTouchLocked
    {
        get { return _lockLeftTouch; }
    }

    public override bool IsRightTouchLocked
    {
        get { return _lockRightTouch; }
    }

    public override bool IsEnemiesLocked
    {
        get { return _lockGame; }
    }

    public override IEnumerator Enumerator
    {
        get
        {
            // Both objects are searched every frame until both are present. Break is checked only
            // in this loop and in the hold countdown.
            while (_subboss == null || _bossGui == null)
            {
                if (Break)
                {
                    yield break;
                }
                _subboss = UnityEngine.Object.FindObjectOfType<SubBoss>();
                _bossGui = UnityEngine.Object.FindObjectOfType<BossGUI>();
                yield return null;
            }

            _lockLeftTouch = _lockRightTouch = true;
            _lockGame = true;

            // Takes the tweener from the scroll view that contains the first hint.
            // BossHitHintTransforms must be non-empty, or First throws.
            var scrollViewTweener = BossGUI.Instance.BossHitHintTransforms.First().GetComponentInParent<UIScrollView>().GetComponent<UITweener>();
            scrollViewTweener.ResetToBeginning();

            CreateNote();

            //create hitRange fot tutorial subboss
            var hitRangePrefab = CombatSceneGuiMap.Instance.TutorialBossHitRange;
            GameObject hitRangeObj = null;
            if (hitRangePrefab != null)
            {
                hitRangeObj = NGUITools.AddChild(_bossGui.gameObject, hitRangePrefab);
                hitRangeObj.transform.localPosition = hitRangePrefab.Prefab.transform.localPosition;
                // Backstop destruction one second after the hold, in case a Break skips the
                // explicit Destroy below.
                UnityEngine.Object.Destroy(hitRangeObj, NoteConfig.HoldDuration + 1f);
            }           
            
            var timer = NoteConfig.HoldDuration;
            while (timer > 0)
            {
                if (Break)
                {
                    yield break;
                }
                if (!Global.Instance.GamePause)
                {
                    timer -= Time.deltaTime;
                }
                // Rewinding every frame keeps the tween parked at its start for the whole hold.
                scrollViewTweener.ResetToBeginning();
                yield return null;
            }

            DestroyNote();
            if (hitRangeObj != null)
            {
                UnityEngine.Object.Destroy(hitRangeObj);
            }

            _lockLeftTouch = _lockRightTouch = false;
            _lockGame = false;
            scrollViewTweener.PlayForward();

            // Hints are split by the sign of local X: negative is left and positive is right. A
            // hint at exactly 0 is neither.
            var firstLeftHitHint = BossGUI.Instance.BossHitHintTransforms.FirstOrDefault(hh => hh.transform.localPosition.x < 0);
            var firstRightHitHint = BossGUI.Instance.BossHitHintTransforms.FirstOrDefault(hh => hh.transform.localPosition.x > 0);

            // A missing side starts as null and counts as already taught.
            var leftArrows = firstLeftHitHint == null ? null : firstLeftHitHint.FindChild("Arrows").gameObject;
            var rightArrows = firstRightHitHint == null ? null : firstRightHitHint.FindChild("Arrows").gameObject;

            // Any touch from the character clears all three locks, which ends whichever inner wait
            // is running.
            Action<UnitBase.Side> touchEvent = side => { _lockLeftTouch = _lockRightTouch = _lockGame = false; };

            // Repeats every frame until each side that is present has been taught. A side is
            // taught only once its Arrows object is active.
            while (firstLeftHitHint != null || firstRightHitHint != null)
            {
                if (firstLeftHitHint != null && leftArrows.activeSelf)
            {
                    var bubble = CreateTutorialBubble(null, "teach_subboss_left", TutorialBubble.ArrowOrientation.Right);
                    bubble.CurrentArrowOrientation = TutorialBubble.ArrowOrientation.None;
                    this.CreateNote("teach_subboss_left");

                    // The game and the right touch stay locked while the left bubble waits for a
                    // touch.
                    _lockGame = true;
                    _lockRightTouch = true;
                    _lockLeftTouch = false;
                    Global.Instance.Character.OnTouchEvent += touchEvent;

                    while (_lockGame)
                    {
                        yield return null;
                    }
                    // Unsubscribing before the bubble is removed means later touches no longer
                    // change the locks.
                    Global.Instance.Character.OnTouchEvent -= touchEvent;
                    NGUITools.Destroy(bubble.gameObject);

                    firstLeftHitHint = null;
                    DestroyNote();
                }

                if (firstRightHitHint != null && rightArrows.activeSelf)
                {
                    var bubble = CreateTutorialBubble(null, "teach_subboss_right", TutorialBubble.ArrowOrientation.Left);
                    bubble.CurrentArrowOrientation = TutorialBubble.ArrowOrientation.None;
                    this.CreateNote("teach_subboss_right");
                    
                    // Mirrors the left case, so only the right touch is allowed.
                    _lockGame = true;
                    _lockRightTouch = false;
                    _lockLeftTouch = true;
                    Global.Instance.Character.OnTouchEvent += touchEvent;

                    while (_lockGame)
                    {
                        yield return null;
                    }
                    Global.Instance.Character.OnTouchEvent -= touchEvent;
                    NGUITools.Destroy(bubble.gameObject);

                    firstRightHitHint = null;
                    DestroyNote();
                }
                yield return null;
            }

            IterateNextNote();
        }
    }

    public override void Execute()
    {
    }

    public override void Stop()
    {
        DestroyNote();
    }

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject)
    {
    }

    /// <summary>
    /// Fills _subboss from the first hurt Enemy. An Enemy without SubBoss leaves it null, so a
    /// later hurt tries again.
    /// </summary>
    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
        if (_subboss != null)
        {
            return;
        }

        var enemy = interactiveObject as Enemy;
        if (enemy == null)
        {
            return;
        }

        _subboss = enemy.GetComponent<SubBoss>();
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
    }
}
