using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sub-boss fight HUD: a column of hit hints, one for each action of the boss, on the side where
/// that hit must land (left of the centre for the left side, right of it for the right). The hints
/// run toward the hit line on the same timers as the boss's actions: the nearest one reaches the
/// line when its time is up. The next hint to hit shows its arrows.
/// </summary>
public class BossGUI : MonoBehaviour
{
    private class HitHint
    {
        public Transform Transform;
        public UnitBase.Side Side;
        public float Time;
    }

    /// <summary>
    /// Hint copied for every action; it has a child named "Arrows".
    /// </summary>
    public GameObject HitHintPrefab;
    /// <summary>
    /// Holds the hints, inside the scroll view that slides in with the HUD.
    /// </summary>
    public GameObject HitHintsContainer;
    public float HitHintSideOffset = 120f;
    public float HitLineY;
    public float PixelsPerSecond = 200f;

    private readonly List<HitHint> _hitHints = new List<HitHint>();
    private SubBossCommonProfile _profile;

    public static BossGUI Instance { get; private set; }

    /// <summary>
    /// Nearest hint first.
    /// </summary>
    public IEnumerable<Transform> BossHitHintTransforms
    {
        get { return _hitHints.Select(hint => hint.Transform); }
    }

    /// <summary>
    /// Lays out the hints of the current boss as the boss lays out its action timers: the first at
    /// QuantumPullCapacity, each next one ActionTimeQuantum later, plus FlipTimeQuantum where the
    /// side changes.
    /// </summary>
    public void CreateBossHitHints()
    {
        foreach (var hint in _hitHints)
        {
            NGUITools.Destroy(hint.Transform.gameObject);
        }
        _hitHints.Clear();

        var boss = Global.Instance.CurrentBoss;
        if (boss == null)
        {
            return;
        }

        _profile = boss.Profile.SubBossProfile;
        var sides = boss.CreateHitHintsSequence();
        var time = _profile.QuantumPullCapacity;
        for (var i = 0; i < sides.Count; ++i)
        {
            if (i != 0)
            {
                time += _profile.ActionTimeQuantum;
                if (sides[i] != sides[i - 1])
                {
                    time += _profile.FlipTimeQuantum;
                }
            }

            var hintObject = NGUITools.AddChild(HitHintsContainer, HitHintPrefab);
            NGUITools.SetActive(hintObject, true);
            _hitHints.Add(new HitHint { Transform = hintObject.transform, Side = sides[i], Time = time });
        }

        UpdateHitHints();
    }

    public void UpdateSubBossHitHints(float deltaTime)
    {
        foreach (var hint in _hitHints)
        {
            hint.Time -= deltaTime;
        }

        UpdateHitHints();
    }

    /// <summary>
    /// The hints move back as the boss's timers do after a miss: the nearest one to
    /// QuantumPullCapacity plus half an ActionTimeQuantum, the others keeping their spacing.
    /// </summary>
    public void OnSubBossMiss()
    {
        if (_hitHints.Count == 0 || _profile == null)
        {
            return;
        }

        var shift = _profile.QuantumPullCapacity - _hitHints.Min(hint => hint.Time) + _profile.ActionTimeQuantum / 2f;
        foreach (var hint in _hitHints)
        {
            hint.Time += shift;
        }

        UpdateHitHints();
    }

    /// <summary>
    /// The nearest hint was hit and goes away.
    /// </summary>
    public void OnCorrectHit()
    {
        if (_hitHints.Count == 0)
        {
            return;
        }

        NGUITools.Destroy(_hitHints[0].Transform.gameObject);
        _hitHints.RemoveAt(0);

        UpdateHitHints();
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void UpdateHitHints()
    {
        for (var i = 0; i < _hitHints.Count; ++i)
        {
            var hint = _hitHints[i];
            var x = hint.Side == UnitBase.Side.Left ? -HitHintSideOffset : HitHintSideOffset;
            hint.Transform.localPosition = new Vector3(x, HitLineY + Mathf.Max(hint.Time, 0f) * PixelsPerSecond, 0f);

            var arrows = hint.Transform.FindChild("Arrows");
            if (arrows != null)
            {
                NGUITools.SetActive(arrows.gameObject, i == 0);
            }
        }
    }
}
