// Stand-in for Unity's UnityEngine.RaycastHit (what a raycast reports; nothing is ever hit here).
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; }
	}
}
