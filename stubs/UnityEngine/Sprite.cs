// Stand-in for Unity's UnityEngine.Sprite: a rectangle of a texture. A blank sprite (what the engine
// gives an unset sprite reference) shows the whole of a blank 1x1 texture.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		[SerializeField]
		private Texture2D m_Texture;
		// Zero size: the whole texture.
		[SerializeField]
		private Rect m_Rect = Rect.zero;

		private Sprite()
		{
			m_Texture = new Texture2D(1, 1);
		}

		public Texture2D texture
		{
			get { return m_Texture; }
		}

		public Rect rect
		{
			get
			{
				if ((m_Rect.width <= 0f || m_Rect.height <= 0f) && m_Texture != null)
				{
					return new Rect(0f, 0f, m_Texture.width, m_Texture.height);
				}
				return m_Rect;
			}
		}

		// Sprites are not packed into atlases here, so the texture rectangle is the sprite's own.
		public Rect textureRect
		{
			get { return rect; }
		}
	}
}
