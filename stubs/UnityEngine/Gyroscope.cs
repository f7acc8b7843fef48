// Stand-in for Unity's UnityEngine.Gyroscope (Input.gyro). There is no gyroscope headless;
// gravity stays zero.
namespace UnityEngine
{
	public class Gyroscope
	{
		public bool enabled { get; set; }

		public Vector3 gravity { get; }
	}
}
