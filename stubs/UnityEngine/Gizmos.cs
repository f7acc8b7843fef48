// Stand-in for Unity's UnityEngine.Gizmos (editor scene-view drawing): nothing is drawn.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}
}
