// Stand-in for Unity's UnityEngine.Cursor (and its CursorLockMode and CursorMode enums): keeps
// what is set; nothing is drawn.
namespace UnityEngine
{
	public enum CursorLockMode
	{
		None = 0,
		Locked = 1
	}

	public enum CursorMode
	{
		Auto = 0
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }

		// There is no cursor image to show headless.
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
		}
	}
}
