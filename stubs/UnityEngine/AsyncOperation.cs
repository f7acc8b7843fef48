// Stand-in for Unity's UnityEngine.AsyncOperation: a background operation that a coroutine can wait for.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }

		public float progress { get; internal set; }

		public bool allowSceneActivation { get; } = true;
	}
}
