// Stand-in for FMOD's FMOD.VECTOR: a 3D vector in FMOD's own type.
namespace FMOD
{
	public struct VECTOR
	{
		public float x;
		public float y;
		public float z;
	}
}
