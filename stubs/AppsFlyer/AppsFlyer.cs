// Stand-in for the AppsFlyer SDK's AppsFlyer: attribution reports go nowhere here.
public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key)
	{
	}

	public static void setAppID(string appleAppId)
	{
	}

	public static void init(string devKey)
	{
	}
}
