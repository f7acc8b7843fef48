// Stand-in for Unity's UnityEngine.ResourceRequest: an asynchronous Resources load.
namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
