/*
 * Runs a timed hit-sequence fight attached to an Enemy, with one countdown timer per hit hint.
 * Each correct Interact removes timers from the front. UpdateHits is driven from outside with a
 * delta time and counts every timer down. When any timer reaches zero, the enemy hits the
 * character and all timers are pushed back. After that push, the earliest timer sits half an
 * action quantum beyond QuantumPullCapacity. StopBossFight ends the fight and removes the
 * component.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZentaRia.Helpers;

public class SubBoss : MonoBehaviour
{
    private Enemy _parent;
    public SubBossCommonProfile Profile;
    private readonly List<float> _actionTimers = new List<float>();
    private float _delayTimer;

    public const float StepBackVelocityMultiplier = 2f;

    private void Awake()
    {
        _parent = GetComponent<Enemy>();
        // Removes itself when there is no enemy or the enemy is already dead, before Profile is
        // read or the boss fight UI starts.
        if (_parent == null || _parent.IsDead)
        {
            Destroy(this);
            Debug.LogError("_parent == null || _parent.IsDead");
            return;
        }
        Profile = _parent.Profile.SubBossProfile;
        InitActions();
        CombatSceneGuiMap.Instance.StartBossFight();
        Global.Instance.Character.BreakChain();
    }

    private void InitActions()
    {
        _delayTimer = Profile.DelayTime;
        var acc = 0f;
        var hints = _parent.CreateHitHintsSequence();
        // Each timer equals QuantumPullCapacity plus an offset that grows by ActionTimeQuantum per
        // hint, plus FlipTimeQuantum when the hint changes. With hints A, A, B, a quantum of 1, a
        // flip of 0.5 and a capacity of 2, the timers are 2, 3 and 4.5.
        for (var i = 0; i < hints.Count; ++i)
        {
            if (i != 0)
            {
                acc += Profile.ActionTimeQuantum;
                if (hints[i] != hints[i - 1])
                {
                    acc += Profile.FlipTimeQuantum;
                }
            }

            _actionTimers.Add(Profile.QuantumPullCapacity + acc);
        }
    }

    private void Start()
    {
        BossGUI.Instance.OnSubBossMiss();
    }

    public void UpdateHits(float deltaTime)
    {
        if (_actionTimers == null || _actionTimers.Count == 0 ||
            Global.Instance.Character == null || Global.Instance.Character.IsDead)
        {
            return;
        }

        if (GameTuturialController.Instance != null && GameTuturialController.Instance.IsEnemiesLocked)
            return;

        deltaTime *= EventController.ProcessSubbossScenarioSpeed(_parent.SubbossFastMoveMultiplier, _parent);

        // The initial delay drains by the enemy warp delta time, not by the scaled deltaTime
        // passed in.
        if (_delayTimer > 0)
        {
            deltaTime = 0;
            _delayTimer -= TimeWarpContoller.Instance.EnemyDeltaTime;
        }

        var earliestActionTime = Mathf.Max(_actionTimers.Min(), 0f);
        // If the earliest timer is still far off, the step is stretched so it lands at capacity
        // plus half a quantum. With earliest 5, capacity 2 and quantum 1, timeToClick is 2.5. A
        // smaller deltaTime becomes 2.5, leaving the earliest timer at 2.5.
        var timeToClick = earliestActionTime - Profile.QuantumPullCapacity - Profile.ActionTimeQuantum / 2f;
        if (timeToClick > 0 && timeToClick > deltaTime)
        {
            deltaTime = timeToClick;
        }

        for (var i = 0; i < _actionTimers.Count; ++i)
        {
            _actionTimers[i] -= deltaTime;
        }

        BossGUI.Instance.UpdateSubBossHitHints(deltaTime);

        if (_actionTimers.Exists(x => x <= 0f))
        {
            HitCharacter();
        }
    }

    private void ResetTimers()
    {
        _delayTimer = Profile.DelayTime;
        // Shifts all timers equally so the earliest becomes capacity plus half a quantum. With
        // earliest -0.1, capacity 2 and quantum 1, the shift is 2.6 and the earliest becomes 2.5.
        var timeToNull = Profile.QuantumPullCapacity - 
            (_actionTimers.Count == 0 ? 0f : _actionTimers.Min()) + Profile.ActionTimeQuantum / 2f;
        for (var i = 0; i < _actionTimers.Count; ++i)
        {
            _actionTimers[i] += timeToNull;
        }

        BossGUI.Instance.OnSubBossMiss();
    }

    public void OnMiss()
    {
        HitCharacter();
    }

    private void HitCharacter()
    {
        Global.Instance.Character.OrientTo(_parent);
        _parent.InstantHitCharacter();
        ResetTimers();
    }

    public void StopBossFight()
    {
        CombatSceneGuiMap.Instance.StopBossFight();
        Global.Instance.CurrentBoss = null;
        Destroy(this);
    }

    public void Interact()
    {
        if (_parent.IsDead)
        {
            return;
        }

        // Removes the front timer, which matches the first remaining hint. With no timers left,
        // nothing happens.
        var bossIndex = _actionTimers.Count;
        if (bossIndex == 0)
            return;

        _actionTimers.RemoveAt(0);

        BossGUI.Instance.OnCorrectHit();
    }
}
