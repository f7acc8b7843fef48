// Stand-in for the Facebook SDK's Facebook.Unity delegates: init done, game hidden/shown, and the
// typed result callback.
namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
