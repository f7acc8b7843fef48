// Stand-in for Unity's UnityEngine.TextureFormat (pixel formats; only the ones in use).
namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4
	}
}
