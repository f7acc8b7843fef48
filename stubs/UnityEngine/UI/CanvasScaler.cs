// Stand-in for Unity's UnityEngine.UI.CanvasScaler: keeps the scale factor of its canvas.
namespace UnityEngine.UI
{
	public class CanvasScaler : MonoBehaviour
	{
		[SerializeField]
		private float m_ScaleFactor = 1f;

		public float scaleFactor
		{
			get { return m_ScaleFactor; }
		}
	}
}
