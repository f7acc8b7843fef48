// Stand-in for Unity's UnityEngine.CanvasGroup: keeps the alpha of a uGUI group.
namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField]
		private float m_Alpha = 1f;

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = value; }
		}
	}
}
