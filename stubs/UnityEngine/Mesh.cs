// Stand-in for Unity's UnityEngine.Mesh: keeps its vertex data (the arrays are copied in and out, as
// in Unity) and draws nothing.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		[SerializeField]
		private Vector3[] m_Vertices = new Vector3[0];
		[SerializeField]
		private Vector2[] m_UV = new Vector2[0];
		[SerializeField]
		private Vector2[] m_UV2 = new Vector2[0];
		[SerializeField]
		private Color32[] m_Colors32 = new Color32[0];
		[SerializeField]
		private int[] m_Triangles = new int[0];

		public Mesh()
		{
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_UV.Clone(); }
			set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])m_UV2.Clone(); }
			set { m_UV2 = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public Color32[] colors32
		{
			get { return (Color32[])m_Colors32.Clone(); }
			set { m_Colors32 = value == null ? new Color32[0] : (Color32[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
		}

		// A hint for the GPU upload; nothing is uploaded here.
		public void MarkDynamic()
		{
		}
	}
}
