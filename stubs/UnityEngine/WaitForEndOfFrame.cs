// Stand-in for Unity's UnityEngine.WaitForEndOfFrame: resumes a coroutine after the frame's updates.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
