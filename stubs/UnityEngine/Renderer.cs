// Stand-in for Unity's UnityEngine.Renderer: a component with its own enabled flag, its materials and
// sorting order; it draws nothing. `material` gives this renderer its own copy of the shared material
// on first use, as in Unity. A renderer that was given no material has a blank one, as every renderer
// of the game's art has one.
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField]
		private bool m_Enabled = true;
		[SerializeField]
		private Material[] m_Materials = { new Material() };
		[SerializeField]
		private int m_SortingOrder;

		// The copy that `material` made for this renderer.
		private Material _instance;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		// Seen by a camera: nothing culls here, so an enabled renderer of an active object is visible.
		public bool isVisible
		{
			get { return m_Enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials == null || m_Materials.Length == 0)
				{
					m_Materials = new[] { value };
				}
				else
				{
					m_Materials = (Material[])m_Materials.Clone();
					m_Materials[0] = value;
				}
			}
		}

		public Material[] sharedMaterials
		{
			get { return m_Materials == null ? new Material[0] : (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Material material
		{
			get
			{
				var shared = sharedMaterial;
				if (shared == null)
				{
					return null;
				}
				if (!ReferenceEquals(shared, _instance))
				{
					_instance = new Material(shared);
					_instance.name = shared.name + " (Instance)";
					sharedMaterial = _instance;
				}
				return _instance;
			}
			set
			{
				sharedMaterial = value;
				_instance = null;
			}
		}

		// There is nothing to draw with the block.
		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
		}
	}
}
