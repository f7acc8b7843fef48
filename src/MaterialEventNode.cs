using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Material state of one object type in one scene mode. The default values come from the
/// background's event and blend to a new default over time; running events lie on top of them,
/// the newest first. An event started with handlers covers only those handlers, one without
/// covers every handler of the node. A handler takes the values of the newest event that covers
/// it, blended in from the default over the event's fade time.
/// </summary>
public class MaterialEventNode
{
    private class EventEntry
    {
        public object Holder;
        public ParamValues Values;
        public HashSet<MaterialHandler> Handlers;
        public bool IsExclusive;
        public float FadeDuration;
        public float FadeTimer;

        public float FadeProgress
        {
            get { return FadeDuration <= 0f ? 1f : Mathf.Clamp01(FadeTimer / FadeDuration); }
        }

        public bool Covers(MaterialHandler handler, bool isDetached)
        {
            return IsExclusive ? Handlers.Contains(handler) : !isDetached;
        }
    }

    /// <summary>
    /// Shader values by property id.
    /// </summary>
    private class ParamValues
    {
        public readonly Dictionary<int, float> Floats = new Dictionary<int, float>();
        public readonly Dictionary<int, Color> Colors = new Dictionary<int, Color>();

        public static ParamValues FromProfile(MaterialProfile profile)
        {
            var values = new ParamValues();
            if (profile == null)
            {
                return values;
            }

            foreach (var property in profile.FloatProperties.Where(p => p != null && !string.IsNullOrEmpty(p.Name)))
            {
                values.Floats[Shader.PropertyToID(property.Name)] = property.Value;
            }

            foreach (var property in profile.ColorProperties.Where(p => p != null && !string.IsNullOrEmpty(p.Name)))
            {
                values.Colors[Shader.PropertyToID(property.Name)] = property.Value;
            }

            return values;
        }

        /// <summary>
        /// Moves from 'from' to 'to' by t. A value only 'to' has is taken at once; one only 'from'
        /// has is kept until the blend ends.
        /// </summary>
        public static ParamValues Blend(ParamValues from, ParamValues to, float t)
        {
            if (t >= 1f)
            {
                return to;
            }

            var values = new ParamValues();
            foreach (var param in from.Floats)
            {
                float target;
                values.Floats[param.Key] = to.Floats.TryGetValue(param.Key, out target) ? Mathf.Lerp(param.Value, target, t) : param.Value;
            }

            foreach (var param in to.Floats.Where(p => !from.Floats.ContainsKey(p.Key)))
            {
                values.Floats[param.Key] = param.Value;
            }

            foreach (var param in from.Colors)
            {
                Color target;
                values.Colors[param.Key] = to.Colors.TryGetValue(param.Key, out target) ? Color.Lerp(param.Value, target, t) : param.Value;
            }

            foreach (var param in to.Colors.Where(p => !from.Colors.ContainsKey(p.Key)))
            {
                values.Colors[param.Key] = param.Value;
            }

            return values;
        }

        /// <summary>
        /// The event values over the default ones: what the event does not name stays default.
        /// </summary>
        public static ParamValues Overlay(ParamValues under, ParamValues over)
        {
            var values = new ParamValues();
            foreach (var param in under.Floats)
            {
                values.Floats[param.Key] = param.Value;
            }

            foreach (var param in under.Colors)
            {
                values.Colors[param.Key] = param.Value;
            }

            foreach (var param in over.Floats)
            {
                values.Floats[param.Key] = param.Value;
            }

            foreach (var param in over.Colors)
            {
                values.Colors[param.Key] = param.Value;
            }

            return values;
        }
    }

    private readonly List<MaterialHandler> _handlers = new List<MaterialHandler>();
    private readonly HashSet<MaterialHandler> _detachedHandlers = new HashSet<MaterialHandler>();
    private readonly List<EventEntry> _events = new List<EventEntry>();

    private ParamValues _defaultFrom = new ParamValues();
    private ParamValues _defaultTo = new ParamValues();
    private float _defaultBlendDuration;
    private float _defaultBlendTimer;
    private bool _isChanged = true;

    public MaterialProfile MaterialProfile
    {
        set
        {
            _defaultFrom = _defaultTo = ParamValues.FromProfile(value);
            _defaultBlendDuration = _defaultBlendTimer = 0f;
            _isChanged = true;
        }
    }

    private ParamValues DefaultValues
    {
        get
        {
            var t = _defaultBlendDuration <= 0f ? 1f : Mathf.Clamp01(_defaultBlendTimer / _defaultBlendDuration);
            return ParamValues.Blend(_defaultFrom, _defaultTo, t);
        }
    }

    private bool IsBlending
    {
        get
        {
            return (_defaultBlendDuration > 0f && _defaultBlendTimer < _defaultBlendDuration)
                || _events.Any(e => e.FadeDuration > 0f && e.FadeTimer < e.FadeDuration);
        }
    }

    /// <summary>
    /// Blends the default values from where they stand now to the profile's over the duration.
    /// </summary>
    public void ChangeDefaultParams(MaterialProfile materialProfile, float duration)
    {
        _defaultFrom = DefaultValues;
        _defaultTo = ParamValues.FromProfile(materialProfile);
        _defaultBlendDuration = Mathf.Max(0f, duration);
        _defaultBlendTimer = 0f;
        _isChanged = true;
    }

    /// <summary>
    /// Puts an event on top. Without exclusive handlers it covers every handler of the node; with
    /// them only those of them that belong to the node. A null profile leaves the node without the
    /// event.
    /// </summary>
    public void StartEvent(object holder, MaterialProfile materialProfile, float fadeDuration, MaterialHandler[] exclusiveObjects)
    {
        if (materialProfile == null)
        {
            return;
        }

        var isExclusive = exclusiveObjects != null && exclusiveObjects.Length != 0;
        var handlers = new HashSet<MaterialHandler>();
        if (isExclusive)
        {
            foreach (var handler in exclusiveObjects)
            {
                if (handler != null && _handlers.Contains(handler))
                {
                    handlers.Add(handler);
                }
            }

            // The handlers belong to other object types: nothing here is covered.
            if (handlers.Count == 0)
            {
                return;
            }
        }

        _events.Add(new EventEntry
        {
            Holder = holder,
            Values = ParamValues.FromProfile(materialProfile),
            Handlers = handlers,
            IsExclusive = isExclusive,
            FadeDuration = Mathf.Max(0f, fadeDuration)
        });
        _isChanged = true;
    }

    public void StopEvent(object holder)
    {
        if (_events.RemoveAll(e => Equals(e.Holder, holder)) > 0)
        {
            _isChanged = true;
        }
    }

    /// <summary>
    /// The handlers leave the default and the events that cover all handlers; only events naming
    /// them still change them, and once those stop they keep their last look.
    /// </summary>
    public void RemoveHandlersFromParentNodes(MaterialHandler[] handlers)
    {
        if (handlers == null)
        {
            return;
        }

        foreach (var handler in handlers.Where(h => h != null && _handlers.Contains(h)))
        {
            _detachedHandlers.Add(handler);
        }

        _isChanged = true;
    }

    public void Update(float dt)
    {
        if (!IsBlending)
        {
            return;
        }

        _defaultBlendTimer += dt;
        foreach (var eventEntry in _events)
        {
            eventEntry.FadeTimer += dt;
        }

        _isChanged = true;
    }

    /// <summary>
    /// Writes the values to the handlers if something changed since the last time, or always
    /// when forced.
    /// </summary>
    public void ApplyMaterialParams(bool forced)
    {
        if (!forced && !_isChanged)
        {
            return;
        }

        _handlers.RemoveAll(h => h == null);
        _detachedHandlers.RemoveWhere(h => h == null);

        var defaultValues = DefaultValues;
        var eventValues = new Dictionary<EventEntry, ParamValues>();
        foreach (var handler in _handlers)
        {
            ApplyMaterialParams(handler, defaultValues, eventValues);
        }

        _isChanged = false;
    }

    public void AddMaterialHandler(MaterialHandler materialHandler, bool isActiveMode)
    {
        if (materialHandler == null || _handlers.Contains(materialHandler))
        {
            return;
        }

        _handlers.Add(materialHandler);
        // Only the current scene mode writes, so a handler joining it gets its look at once.
        if (isActiveMode)
        {
            ApplyMaterialParams(materialHandler, DefaultValues, new Dictionary<EventEntry, ParamValues>());
        }
    }

    public void RemoveMaterialHandler(MaterialHandler materialHandler)
    {
        _handlers.Remove(materialHandler);
        _detachedHandlers.Remove(materialHandler);
        foreach (var eventEntry in _events)
        {
            eventEntry.Handlers.Remove(materialHandler);
        }

        // An exclusive event whose last handler left covers nobody.
        _events.RemoveAll(e => e.IsExclusive && e.Handlers.Count == 0);
    }

    private void ApplyMaterialParams(MaterialHandler handler, ParamValues defaultValues, Dictionary<EventEntry, ParamValues> eventValues)
    {
        var isDetached = _detachedHandlers.Contains(handler);
        EventEntry top = null;
        for (var i = _events.Count - 1; i >= 0; i--)
        {
            if (_events[i].Covers(handler, isDetached))
            {
                top = _events[i];
                break;
            }
        }

        if (top == null)
        {
            if (!isDetached)
            {
                handler.SetMaterialParams(defaultValues.Floats, defaultValues.Colors);
            }

            return;
        }

        ParamValues values;
        if (!eventValues.TryGetValue(top, out values))
        {
            values = ParamValues.Blend(defaultValues, ParamValues.Overlay(defaultValues, top.Values), top.FadeProgress);
            eventValues[top] = values;
        }

        handler.SetMaterialParams(values.Floats, values.Colors);
    }
}
