// Stand-in for Unity's UnityEngine.Collider: a component with its own enabled flag (no physics runs
// here).
namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField]
		private bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}
	}
}
