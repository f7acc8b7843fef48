// Stand-in for Unity's UnityEngine.Texture: the base of the engine's textures; a blank placeholder
// that keeps its size and draws nothing.
namespace UnityEngine
{
	public class Texture : Object
	{
		[SerializeField]
		private int m_Width = 1;
		[SerializeField]
		private int m_Height = 1;

		protected Texture()
		{
		}

		public virtual int width
		{
			get { return m_Width; }
		}

		public virtual int height
		{
			get { return m_Height; }
		}

		internal void SetSize(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}
	}
}
