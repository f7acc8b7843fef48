using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// FX events of one scene object. On Awake it finds the points of FxEventMapProfile.PointMap among
/// its children by name; an event starts the effects of every reaction to it at the reaction's
/// point through FxController.
/// </summary>
public class FxMap : MonoBehaviour
{
    /// <summary>
    /// What FxController needs to start one effect at a transform and let it follow.
    /// </summary>
    public class EffectAndTransformInfo
    {
        public GameObject EffectPrefab;
        public Transform EffectTransform;
        public TimeWarp.WarpTarget WarpTarget;
        public bool Important;
        public bool InheritPosition;
        public bool InheritRotation;
        public bool OnlyMirrorRotation;
        public bool KeepPrefabRotation;
        public bool Unlimited;
        public float InheritionDuration;
        public float SoftRemoveTimer;
        public Action<FxController.ParticleSystemContainer> CustomInheritAction;
    }

    private Transform _transform;
    private ISceneObject _sceneObject;
    private TimeWarp.WarpTarget _warpTarget;

    public Dictionary<FxEventMapProfile.FxPoint, List<Transform>> FxPointMap { get; private set; }

    private static FxEventMapProfile Profile
    {
        get
        {
            return FxController.Profile ?? (FxController.Profile = Resources.Load<FxEventMapProfile>("DesignData/FxConfig/FxEventMapProfile"));
        }
    }

    private void Awake()
    {
        _transform = transform;
        _sceneObject = GetComponent<ISceneObject>();
        _warpTarget = _sceneObject is MainCharacter
            ? TimeWarp.WarpTarget.Character
            : _sceneObject is Enemy ? TimeWarp.WarpTarget.Enemy : TimeWarp.WarpTarget.Effects;
        CollectPoints();
    }

    /// <summary>
    /// Never null: an event without reactions, or that cannot start now, gives an empty list.
    /// </summary>
    public List<FxController.ParticleSystemContainer> OnEvent(FxEventMapProfile.FxEvent fxEvent)
    {
        var effects = new List<FxController.ParticleSystemContainer>();
        if (FxController.Instance == null || Profile == null)
        {
            return effects;
        }

        foreach (var reaction in Profile.Reactions.Where(r => r != null && r.EventType == fxEvent))
        {
            var points = GetTransformsByType(reaction.PointType);
            foreach (var prefab in GetEffectPrefabs(reaction))
            {
                foreach (var point in points)
                {
                    var effect = FxController.Instance.StartEffect(new EffectAndTransformInfo
                    {
                        EffectPrefab = prefab,
                        EffectTransform = point,
                        WarpTarget = _warpTarget,
                        Important = reaction.Important,
                        InheritPosition = reaction.InheritPosition,
                        InheritRotation = reaction.InheritRotation,
                        OnlyMirrorRotation = reaction.OnlyMirrorRotation,
                        KeepPrefabRotation = reaction.KeepPrefabRotation,
                        Unlimited = reaction.Unlimited,
                        InheritionDuration = reaction.InheritionDuration,
                        SoftRemoveTimer = reaction.SoftRemoveTimer
                    }, _sceneObject);

                    if (effect != null)
                    {
                        effects.Add(effect);
                    }
                }
            }
        }

        return effects;
    }

    /// <summary>
    /// The first transform of the point, or null when the object has none.
    /// </summary>
    public Transform GetTransformByType(FxEventMapProfile.FxPoint point)
    {
        List<Transform> transforms;
        return FxPointMap.TryGetValue(point, out transforms) ? transforms.FirstOrDefault(t => t != null) : null;
    }

    private void CollectPoints()
    {
        FxPointMap = new Dictionary<FxEventMapProfile.FxPoint, List<Transform>>();
        if (Profile == null)
        {
            return;
        }

        var children = GetComponentsInChildren<Transform>(true);
        foreach (var pair in Profile.PointMap.Where(p => p != null && !string.IsNullOrEmpty(p.PointName)))
        {
            var points = children.Where(t => t.name == pair.PointName).ToList();
            if (points.Count == 0)
            {
                continue;
            }

            List<Transform> transforms;
            if (!FxPointMap.TryGetValue(pair.PointType, out transforms))
            {
                FxPointMap[pair.PointType] = transforms = new List<Transform>();
            }

            transforms.AddRange(points.Where(t => !transforms.Contains(t)));
        }
    }

    /// <summary>
    /// Effects at a point the object lacks start at the object itself.
    /// </summary>
    private List<Transform> GetTransformsByType(FxEventMapProfile.FxPoint point)
    {
        List<Transform> transforms;
        if (FxPointMap.TryGetValue(point, out transforms))
        {
            var alive = transforms.Where(t => t != null).ToList();
            if (alive.Count != 0)
            {
                return alive;
            }
        }

        return new List<Transform> { _transform };
    }

    /// <summary>
    /// A reaction with an escalation starts one effect, the further down its list the more the
    /// character's hits have escalated; any other reaction starts all of its effects.
    /// </summary>
    private static IEnumerable<GameObject> GetEffectPrefabs(FxEventMapProfile.FxReaction reaction)
    {
        var prefabs = reaction.Effects.Where(e => e != null).ToList();
        if (reaction.ExcalationType == FxExcalateComponent.ExcalationType.None || prefabs.Count == 0)
        {
            return prefabs;
        }

        var character = Global.Instance != null ? Global.Instance.Character : null;
        var index = character != null && character.FxExcalate != null
            ? character.FxExcalate.GetExclalationIndex(reaction.ExcalationType)
            : 0;
        return new[] { prefabs[Mathf.Clamp(index, 0, prefabs.Count - 1)] };
    }
}
