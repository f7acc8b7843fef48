// Stand-in for Unity's UnityEngine.SocialPlatforms.ILocalUser: the signed-in player of a social
// platform and their friends.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser : IUserProfile
	{
		IUserProfile[] friends { get; }

		void Authenticate(Action<bool> callback);

		void LoadFriends(Action<bool> callback);
	}
}
