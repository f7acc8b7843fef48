using System.Collections.Generic;
using MasterGame;
using UnityEngine;

/// <summary>
/// Writes the material state of one object to its renderers through a property block: the values
/// of the material events that cover it, its dissolve power and its tint. MaterialController
/// keeps it in the nodes of its ObjectType from Start until it is destroyed.
/// </summary>
public class MaterialHandler : MonoBehaviour
{
    private static int _dissolvePowerId;
    private static int _colorId;

    private readonly List<Renderer> _renderers = new List<Renderer>();
    private readonly Dictionary<int, float> _floatParams = new Dictionary<int, float>();
    private readonly Dictionary<int, Color> _colorParams = new Dictionary<int, Color>();
    private float _dissolvePower = -1f;
    private Color? _color;
    private bool _isRegistered;

    public CommonMaterialPropertiesMap.TargetTypeMap.TargetObjectType ObjectType { get; set; }

    /// <summary>
    /// -1 switches dissolving off; from 0 (whole) to 1 (gone) otherwise.
    /// </summary>
    public float DissolvePower
    {
        get { return _dissolvePower; }
        set
        {
            _dissolvePower = value;
            ApplyToRenderers();
        }
    }

    public Color Color
    {
        get { return _color ?? Color.white; }
        set
        {
            _color = value;
            ApplyToRenderers();
        }
    }

    private void Awake()
    {
        _dissolvePowerId = Shader.PropertyToID("_DissolvePower");
        _colorId = Shader.PropertyToID("_Color");
        CollectAllRenderers();
    }

    private void Start()
    {
        // ObjectType is set by whoever adds the handler, after Awake, so the handler joins the
        // nodes of its type only here.
        if (MaterialController.Instance != null)
        {
            MaterialController.Instance.OnMaterialHandlerStarted(this);
            _isRegistered = true;
        }
    }

    private void OnDestroy()
    {
        if (_isRegistered && MaterialController.Instance != null)
        {
            MaterialController.Instance.OnMaterialHandlerDestroyed(this);
        }

        _isRegistered = false;
    }

    /// <summary>
    /// Takes the renderers of this object and its children, except those under another
    /// MaterialHandler (a held weapon has its own), and writes the current state to them.
    /// </summary>
    public void CollectAllRenderers()
    {
        _renderers.Clear();
        foreach (var renderer in GetComponentsInChildren<Renderer>(true))
        {
            if (renderer.GetComponentInParent<MaterialHandler>() == this)
            {
                _renderers.Add(renderer);
            }
        }

        ApplyToRenderers();
    }

    /// <summary>
    /// Gives another handler the look of this one, as when an effect takes the place of a unit.
    /// </summary>
    public void CopyTo(MaterialHandler other)
    {
        if (other == null || other == this)
        {
            return;
        }

        other._dissolvePower = _dissolvePower;
        other._color = _color;
        other.SetMaterialParams(_floatParams, _colorParams);
    }

    /// <summary>
    /// The values of the material event that covers this object, by shader property id. Values
    /// left out return to the material's own.
    /// </summary>
    public void SetMaterialParams(IDictionary<int, float> floatParams, IDictionary<int, Color> colorParams)
    {
        if (!ReferenceEquals(floatParams, _floatParams))
        {
            _floatParams.Clear();
            foreach (var param in floatParams)
            {
                _floatParams[param.Key] = param.Value;
            }
        }

        if (!ReferenceEquals(colorParams, _colorParams))
        {
            _colorParams.Clear();
            foreach (var param in colorParams)
            {
                _colorParams[param.Key] = param.Value;
            }
        }

        ApplyToRenderers();
    }

    private void ApplyToRenderers()
    {
        // A new block each time, so values no longer given do not stay on the renderers.
        var propertyBlock = new MaterialPropertyBlock();
        foreach (var param in _floatParams)
        {
            propertyBlock.SetFloat(param.Key, param.Value);
        }

        foreach (var param in _colorParams)
        {
            propertyBlock.SetColor(param.Key, param.Value);
        }

        propertyBlock.SetFloat(_dissolvePowerId, _dissolvePower);
        if (_color.HasValue)
        {
            propertyBlock.SetColor(_colorId, _color.Value);
        }

        foreach (var renderer in _renderers)
        {
            if (renderer != null)
            {
                renderer.SetPropertyBlock(propertyBlock);
            }
        }
    }
}
