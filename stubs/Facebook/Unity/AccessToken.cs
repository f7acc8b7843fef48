// Stand-in for the Facebook SDK's Facebook.Unity.AccessToken: the session token; it keeps what it is
// given, and CurrentAccessToken is the signed-in session (null when signed out).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public class AccessToken
	{
		public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			ExpirationTime = expirationTime;
			Permissions = permissions == null ? new List<string>() : permissions.ToList();
		}

		public static AccessToken CurrentAccessToken { get; set; }

		public string TokenString { get; private set; }

		public string UserId { get; private set; }

		public DateTime ExpirationTime { get; private set; }

		public IEnumerable<string> Permissions { get; private set; }
	}
}
