// Stand-in for Unity's UnityEngine.Shader: a named placeholder that lists the properties it declares
// (Material.HasProperty answers from this list and from what was set on the material). Find looks for
// a shader asset at the Resources path equal to the shader's name ("KT/Universal/Background2" ->
// Resources/KT/Universal/Background2.json, e.g. {"$type": "Shader", "m_PropertyNames": ["_Fade"]}),
// else gives a shader of that name that declares nothing.
using System;
using System.Linq;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		[SerializeField]
		private string[] m_PropertyNames = new string[0];
		[SerializeField]
		private int m_RenderQueue = 2000;

		internal Shader()
		{
		}

		// The queue a material of this shader draws in unless it sets its own.
		public int renderQueue
		{
			get { return m_RenderQueue; }
		}

		public static Shader Find(string name)
		{
			var shader = Resources.Load<Shader>(name);
			if (shader == null)
			{
				shader = new Shader();
			}
			shader.name = name;
			return shader;
		}

		public static int PropertyToID(string name)
		{
			return Crc32.OfName(name);
		}

		internal bool Declares(int nameId)
		{
			return m_PropertyNames != null && m_PropertyNames.Any(p => PropertyToID(p) == nameId);
		}
	}
}
