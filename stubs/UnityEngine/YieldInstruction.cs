// Stand-in for Unity's UnityEngine.YieldInstruction, the base of the engine's yield instructions.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
