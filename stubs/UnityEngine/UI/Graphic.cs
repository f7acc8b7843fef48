// Stand-in for Unity's UnityEngine.UI.Graphic: the base of the uGUI graphics (Image, RawImage, Text).
// Keeps its colour and draws nothing. As in Unity, it lives on a RectTransform and has a
// CanvasRenderer, which Awake (or the rectTransform getter) adds when they are missing.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		[SerializeField]
		private Color m_Color = Color.white;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public RectTransform rectTransform
		{
			get
			{
				var rect = transform as RectTransform;
				return rect != null ? rect : gameObject.AddComponent<RectTransform>();
			}
		}

		// Marks the graphic for rebuilding; nothing is drawn here.
		public virtual void SetAllDirty()
		{
		}

		protected virtual void Awake()
		{
			if (!(transform is RectTransform))
			{
				gameObject.AddComponent<RectTransform>();
			}
			if (GetComponent<CanvasRenderer>() == null)
			{
				gameObject.AddComponent<CanvasRenderer>();
			}
		}
	}
}
