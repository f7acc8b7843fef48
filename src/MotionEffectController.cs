using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// After-image trail of fast moving units: starts the MotionBlur FX event of the object and keeps
/// its effects until the trail is stopped or the object is gone. A trail that runs once stops by itself when its object
/// comes to rest.
/// </summary>
public class MotionEffectController : MonoBehaviour
{
    public class MotionEffect
    {
        public bool RunOnce;

        public GameObject Target { get; internal set; }
        internal Vector3 LastPosition;
        internal bool HasMoved;
        internal List<FxController.ParticleSystemContainer> Effects;
    }

    public static MotionEffectController Instance { get; private set; }

    private readonly Dictionary<GameObject, MotionEffect> _motionEffects = new Dictionary<GameObject, MotionEffect>();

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

    public MotionEffect StartMotionEffect(GameObject target)
    {
        return target == null ? null : StartMotionEffect(target, target.transform.position);
    }

    /// <summary>
    /// Starts the trail of the object at 'from'. A trail the object has already keeps running and
    /// goes on from 'from'.
    /// </summary>
    public MotionEffect StartMotionEffect(GameObject target, Vector3 from)
    {
        if (target == null)
        {
            return null;
        }

        MotionEffect motionEffect;
        if (!_motionEffects.TryGetValue(target, out motionEffect))
        {
            var sceneObject = target.GetComponent<ISceneObject>();
            motionEffect = new MotionEffect
            {
                Target = target,
                Effects = sceneObject != null && sceneObject.FxEventMap != null
                    ? sceneObject.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.MotionBlur)
                    : new List<FxController.ParticleSystemContainer>()
            };
            _motionEffects[target] = motionEffect;
        }

        // The effects live as long as the trail, and the trail is drawn from the start point to
        // where the effects follow the object.
        foreach (var effect in motionEffect.Effects.Where(e => e != null && e.Effect != null))
        {
            effect.Unlimited = true;
            effect.Effect.transform.position = from;
        }

        motionEffect.LastPosition = from;
        motionEffect.HasMoved = false;
        return motionEffect;
    }

    public void StopMotionEffect(GameObject target)
    {
        MotionEffect motionEffect;
        if (target == null || !_motionEffects.TryGetValue(target, out motionEffect))
        {
            return;
        }

        _motionEffects.Remove(target);
        RemoveEffects(motionEffect);
    }

    private void LateUpdate()
    {
        foreach (var motionEffect in _motionEffects.Values.ToList())
        {
            var target = motionEffect.Target;
            if (target == null || !target.activeInHierarchy)
            {
                _motionEffects.Remove(target);
                RemoveEffects(motionEffect);
                continue;
            }

            var position = target.transform.position;
            var isMoving = position != motionEffect.LastPosition;
            motionEffect.LastPosition = position;
            if (isMoving)
            {
                motionEffect.HasMoved = true;
            }
            else if (motionEffect.RunOnce && motionEffect.HasMoved)
            {
                StopMotionEffect(target);
            }
        }
    }

    private static void RemoveEffects(MotionEffect motionEffect)
    {
        if (FxController.Instance == null)
        {
            return;
        }

        // A container that is no longer unlimited was freed already, as by FxController.Reset.
        foreach (var effect in motionEffect.Effects.Where(e => e != null && e.Unlimited))
        {
            FxController.Instance.RemoveFx(effect);
        }

        motionEffect.Effects.Clear();
    }
}
