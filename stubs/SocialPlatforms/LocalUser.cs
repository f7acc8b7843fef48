// Part of the social platform stand-ins (Game Center through UnityEngine.Social, Google Play Games):
// the one local player. Sign-in always succeeds; the friend list is empty; there is no avatar.
using System;

namespace UnityEngine.SocialPlatforms
{
	internal sealed class LocalUser : ILocalUser
	{
		private readonly string _id;

		public LocalUser(string id)
		{
			_id = id;
		}

		public bool authenticated { get; private set; }

		// Empty until signed in, as on the real platforms.
		public string id
		{
			get { return authenticated ? _id : string.Empty; }
		}

		public string userName
		{
			get { return authenticated ? "Player" : string.Empty; }
		}

		public Texture2D image
		{
			get { return null; }
		}

		public IUserProfile[] friends { get; } = new IUserProfile[0];

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			if (callback != null)
			{
				callback(true);
			}
		}

		public void LoadFriends(Action<bool> callback)
		{
			if (callback != null)
			{
				callback(true);
			}
		}
	}
}
