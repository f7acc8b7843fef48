// Stand-in for FMOD's Unity integration FMODUnity.SystemNotInitializedException: what FMOD throws when
// its system failed to start (it never fails here).
using System;

namespace FMODUnity
{
	public class SystemNotInitializedException : Exception
	{
	}
}
