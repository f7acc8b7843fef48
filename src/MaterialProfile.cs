using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of shader values, given by property name, that a material event writes to the renderers
/// of its objects. Properties the profile does not name keep their material values.
/// </summary>
public class MaterialProfile : ScriptableObject
{
    public List<FloatProperty> FloatProperties = new List<FloatProperty>();
    public List<ColorProperty> ColorProperties = new List<ColorProperty>();

    [Serializable]
    public class FloatProperty
    {
        public string Name;
        public float Value;
    }

    [Serializable]
    public class ColorProperty
    {
        public string Name;
        public Color Value = Color.white;
    }
}
