// Stand-in for Unity's UnityEngine.CanvasRenderer: keeps the alpha a uGUI graphic is drawn with.
namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		private float _alpha = 1f;

		public float GetAlpha()
		{
			return _alpha;
		}

		public void SetAlpha(float alpha)
		{
			_alpha = alpha;
		}
	}
}
