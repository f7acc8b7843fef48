// Stand-in for Unity's UnityEngine.SpriteRenderer: a renderer of a sprite with a tint colour (draws
// nothing).
namespace UnityEngine
{
	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField]
		private Sprite m_Sprite;
		[SerializeField]
		private Color m_Color = Color.white;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}
}
