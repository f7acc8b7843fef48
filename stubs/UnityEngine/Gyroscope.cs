// Stand-in for Unity's UnityEngine.Gyroscope (Input.gyro). There is no gyroscope headless;
// gravity stays what the host sets.
namespace UnityEngine
{
	public class Gyroscope
	{
		public bool enabled { get; set; }

		// Unity's gravity is read-only; the setter is a host/test hook.
		public Vector3 gravity { get; }
	}
}
