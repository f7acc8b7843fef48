// Stand-in for the OneSignal push SDK's OneSignal: no push service here. Init accepts the settings and
// no notification ever arrives; GetIdsAvailable answers at once with a local player id and no push
// token.
using System;
using System.Collections.Generic;

public static class OneSignal
{
	public const string LocalPlayerId = "local-onesignal-player";

	public static void Init(string appId, string googleProjectNumber, Action<string, Dictionary<string, object>, bool> notificationReceived,
		bool autoRegister)
	{
	}

	public static void GetIdsAvailable(Action<string, string> idsAvailable)
	{
		if (idsAvailable != null)
		{
			idsAvailable(LocalPlayerId, null);
		}
	}
}
