// Stand-in for Unity's UnityEngine.Avatar: a blank placeholder for a rig description.
namespace UnityEngine
{
	public sealed class Avatar : Object
	{
		private Avatar()
		{
		}
	}
}
