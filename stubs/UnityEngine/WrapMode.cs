// Stand-in for Unity's UnityEngine.WrapMode (what a curve does before its first key and after its
// last).
namespace UnityEngine
{
	public enum WrapMode
	{
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}
}
