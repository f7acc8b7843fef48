// Stand-in for Unity's UnityEngine.Canvas: the root of a uGUI hierarchy (draws nothing).
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
	}
}
