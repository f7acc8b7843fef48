// Stand-in for Unity's UnityEngine.Physics: gravity, and raycasts that hit nothing, since no
// colliders exist headless.
namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
