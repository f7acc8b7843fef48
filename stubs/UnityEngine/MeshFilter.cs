// Stand-in for Unity's UnityEngine.MeshFilter: holds the mesh a MeshRenderer shows. `mesh` gives this
// filter its own copy of the shared mesh on first use, as in Unity. An unset mesh is a blank one.
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		[SerializeField]
		private Mesh m_Mesh = new Mesh();

		// The mesh that belongs to this filter alone (copied by `mesh`, or assigned to it).
		private Mesh _instance;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
				{
					m_Mesh = _instance = new Mesh();
				}
				else if (!ReferenceEquals(m_Mesh, _instance))
				{
					var copy = (Mesh)Instantiate(m_Mesh);
					copy.name = m_Mesh.name + " Instance";
					m_Mesh = _instance = copy;
				}
				return _instance;
			}
			set
			{
				m_Mesh = _instance = value;
			}
		}
	}
}
