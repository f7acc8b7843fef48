// Stand-in for Unity's UnityEngine.SkinnedMeshRenderer: a renderer of a mesh bound to bones (draws
// nothing). `bones` is copied in and out, as in Unity. An unset mesh is a blank one.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		[SerializeField]
		private Transform[] m_Bones = new Transform[0];
		[SerializeField]
		private Transform m_RootBone;
		[SerializeField]
		private Mesh m_Mesh = new Mesh();

		public Transform[] bones
		{
			get { return (Transform[])m_Bones.Clone(); }
			set { m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
		}

		public Transform rootBone
		{
			get { return m_RootBone; }
			set { m_RootBone = value; }
		}

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}
	}
}
