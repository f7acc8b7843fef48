// Stand-in for FMOD's FMOD.RESULT: the result code of an FMOD call; every call here succeeds.
namespace FMOD
{
	public enum RESULT
	{
		OK = 0
	}
}
