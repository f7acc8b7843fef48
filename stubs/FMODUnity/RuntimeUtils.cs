// Stand-in for FMOD's Unity integration FMODUnity.RuntimeUtils: there are no native libraries here to
// load in order.
namespace FMODUnity
{
	public static class RuntimeUtils
	{
		public static void EnforceLibraryOrder()
		{
		}
	}
}
