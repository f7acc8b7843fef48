// Stand-in for FMOD's FMOD.ATTRIBUTES_3D: where a 3D sound is (the game sets only its position).
namespace FMOD
{
	public struct ATTRIBUTES_3D
	{
		public VECTOR position;
	}
}
