// Stand-in for Unity's UnityEngine.MaterialPropertyBlock: per-renderer property values that override
// the material's (kept, not drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class MaterialPropertyBlock
	{
		private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
		private readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();
		private readonly Dictionary<int, Texture> _textures = new Dictionary<int, Texture>();

		public float GetFloat(int nameID)
		{
			float value;
			return _floats.TryGetValue(nameID, out value) ? value : 0f;
		}

		public void SetFloat(int nameID, float value)
		{
			_floats[nameID] = value;
		}

		public void SetColor(int nameID, Color value)
		{
			_colors[nameID] = value;
		}

		public void SetTexture(int nameID, Texture value)
		{
			_textures[nameID] = value;
		}

		internal MaterialPropertyBlock Copy()
		{
			var copy = new MaterialPropertyBlock();
			foreach (var pair in _floats)
			{
				copy._floats[pair.Key] = pair.Value;
			}
			foreach (var pair in _colors)
			{
				copy._colors[pair.Key] = pair.Value;
			}
			foreach (var pair in _textures)
			{
				copy._textures[pair.Key] = pair.Value;
			}
			return copy;
		}
	}
}
