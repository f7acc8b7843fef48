// Stand-in for Unity's UnityEngine.AndroidJavaClass (a Java class over JNI); see AndroidJavaObject:
// no Android here.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
