// Stand-in for Unity's UnityEngine.MaterialPropertyBlock: per-renderer property values that override
// the material's. Floats are kept for GetFloat; colours and textures are not, as nothing draws them.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class MaterialPropertyBlock
	{
		private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();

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
		}

		public void SetTexture(int nameID, Texture value)
		{
		}
	}
}
