// Stand-in for Unity's UnityEngine.MeshRenderer: the renderer of a MeshFilter's mesh (draws nothing).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
