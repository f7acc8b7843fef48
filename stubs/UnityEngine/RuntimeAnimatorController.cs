// Stand-in for Unity's UnityEngine.RuntimeAnimatorController: a blank placeholder for an animation
// state machine (nothing is animated).
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		protected RuntimeAnimatorController()
		{
		}
	}
}
