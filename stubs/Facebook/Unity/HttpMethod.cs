// Stand-in for the Facebook SDK's Facebook.Unity.HttpMethod: the verb of a Graph API call.
namespace Facebook.Unity
{
	public enum HttpMethod
	{
		GET,
		POST
	}
}
