// Stand-in for Unity's UnityEngine.Material: a shader with property values (by name or by
// Shader.PropertyToID id), keywords and a render queue; it keeps what is set and draws nothing.
// HasProperty is true for a property that was set on it or that its shader declares. In a JSON asset,
// list "m_Properties" ([{"name": "_Burn", "floatValue": 0.5}, ...]) before setters such as "color", which
// add to that list.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		[Serializable]
		private class Property
		{
			public string name;
			public int id;
			public float floatValue;
			public Color colorValue = Color.white;
			public Texture textureValue;

			public int Id
			{
				get { return id != 0 || name == null ? id : Shader.PropertyToID(name); }
			}
		}

		[SerializeField]
		private Shader m_Shader;
		[SerializeField]
		private List<Property> m_Properties = new List<Property>();
		[SerializeField]
		private List<string> m_Keywords = new List<string>();
		// -1: the shader's queue.
		[SerializeField]
		private int m_RenderQueue = -1;

		// A blank material (what the engine gives an unset material reference).
		internal Material()
		{
			m_Shader = new Shader();
		}

		public Material(Shader shader)
		{
			m_Shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			m_Shader = source.m_Shader;
			foreach (var p in source.m_Properties)
			{
				m_Properties.Add(new Property { name = p.name, id = p.id, floatValue = p.floatValue, colorValue = p.colorValue, textureValue = p.textureValue });
			}
			m_Keywords.AddRange(source.m_Keywords);
			m_RenderQueue = source.m_RenderQueue;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public int renderQueue
		{
			get { return m_RenderQueue >= 0 ? m_RenderQueue : m_Shader != null ? m_Shader.renderQueue : 2000; }
			set { m_RenderQueue = value; }
		}

		private Property Find(int nameId)
		{
			foreach (var p in m_Properties)
			{
				if (p.Id == nameId)
				{
					return p;
				}
			}
			return null;
		}

		private Property FindOrAdd(int nameId, string propertyName)
		{
			var p = Find(nameId);
			if (p == null)
			{
				p = new Property { name = propertyName, id = nameId };
				m_Properties.Add(p);
			}
			return p;
		}

		public bool HasProperty(string propertyName)
		{
			return HasProperty(Shader.PropertyToID(propertyName));
		}

		public bool HasProperty(int nameID)
		{
			return Find(nameID) != null || (m_Shader != null && m_Shader.Declares(nameID));
		}

		public float GetFloat(int nameID)
		{
			var p = Find(nameID);
			return p == null ? 0f : p.floatValue;
		}

		public void SetFloat(int nameID, float value)
		{
			FindOrAdd(nameID, null).floatValue = value;
		}

		// An unset colour reads as white, a shader's usual default.
		public Color GetColor(string propertyName)
		{
			return GetColor(Shader.PropertyToID(propertyName));
		}

		public Color GetColor(int nameID)
		{
			var p = Find(nameID);
			return p == null ? Color.white : p.colorValue;
		}

		public void SetColor(string propertyName, Color value)
		{
			FindOrAdd(Shader.PropertyToID(propertyName), propertyName).colorValue = value;
		}

		public void SetColor(int nameID, Color value)
		{
			FindOrAdd(nameID, null).colorValue = value;
		}

		public Texture GetTexture(string propertyName)
		{
			return GetTexture(Shader.PropertyToID(propertyName));
		}

		public Texture GetTexture(int nameID)
		{
			var p = Find(nameID);
			return p == null ? null : p.textureValue;
		}

		public void SetTexture(string propertyName, Texture value)
		{
			FindOrAdd(Shader.PropertyToID(propertyName), propertyName).textureValue = value;
		}

		public void SetTexture(int nameID, Texture value)
		{
			FindOrAdd(nameID, null).textureValue = value;
		}

		public void EnableKeyword(string keyword)
		{
			if (!m_Keywords.Contains(keyword))
			{
				m_Keywords.Add(keyword);
			}
		}

		public void DisableKeyword(string keyword)
		{
			m_Keywords.Remove(keyword);
		}
	}
}
