/*
 * Base asset type for achievement definitions: each subclass stores its own settings next to the
 * shared ids and supplies a handler through CreateHandler, which CreateAndInitHandler wraps by
 * passing this profile to the handler's Init.
 */
using UnityEngine;

namespace FatalFight.Achievement
{
	public abstract class AchievementProfileBase : ScriptableObject
	{
		public int Id;
		public string GoogleId;
		public string GameCenterId;

        public string PlatformId
        {
            get
            {
                // Android gives GoogleId, iPhone gives GameCenterId, and any other platform, the
                // editor included, gives null.
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        return GoogleId;
					case RuntimePlatform.IPhonePlayer:
						return GameCenterId;
                    default:
                        return null;
                }
            }
        }

		public IAchievementHandler CreateAndInitHandler()
		{
			var handler = CreateHandler();
			// A subclass may return no handler; then Init is skipped and null is passed back to
			// the caller.
			if (handler == null)
				return null;

			handler.Init(this);
			return handler;
		}
		
		public abstract IAchievementHandler CreateHandler();
	}
}
