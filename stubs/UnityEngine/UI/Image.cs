// Stand-in for Unity's UnityEngine.UI.Image: a uGUI sprite graphic with a fill amount (kept, not drawn).
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		[SerializeField]
		private Sprite m_Sprite;
		[SerializeField]
		private float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}
}
