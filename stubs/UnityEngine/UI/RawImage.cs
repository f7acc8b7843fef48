// Stand-in for Unity's UnityEngine.UI.RawImage: a uGUI texture graphic with a UV rectangle (kept, not
// drawn).
namespace UnityEngine.UI
{
	public class RawImage : Graphic
	{
		[SerializeField]
		private Texture m_Texture;
		[SerializeField]
		private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return m_Texture; }
			set { m_Texture = value; }
		}

		public Rect uvRect
		{
			get { return m_UVRect; }
			set { m_UVRect = value; }
		}
	}
}
