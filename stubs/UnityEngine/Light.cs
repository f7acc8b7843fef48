// Stand-in for Unity's UnityEngine.Light: keeps its colour; lights nothing.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		[SerializeField]
		private Color m_Color = Color.white;

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}
}
