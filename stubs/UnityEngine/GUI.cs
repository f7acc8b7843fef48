// Stand-in for Unity's UnityEngine.GUI (immediate-mode GUI): nothing is drawn headless.
namespace UnityEngine
{
	public static class GUI
	{
		public static void Label(Rect position, string text)
		{
		}
	}
}
