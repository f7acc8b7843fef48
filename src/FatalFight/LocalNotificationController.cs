using System;
using ZentaRia.Utility;
using UnityEngine;

namespace FatalFight
{
	/// <summary>
	/// Local reminders the device shows while the game is closed. This platform has no notification
	/// service, so a reminder is kept here as the time it would be shown at and written to the log.
	/// </summary>
	public class LocalNotificationController : MonoBehaviour
	{
		private const string LivesRestoredTextKey = "notification_lives_restored";

		public static LocalNotificationController Instance { get; private set; }

		/// <summary>
		/// UTC time of the "lives restored" reminder, or null when none is scheduled.
		/// </summary>
		public DateTime? LivesRestoredTimeUtc { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		/// <summary>
		/// Cancels the reminders scheduled before, e.g. when the game comes back to the foreground and
		/// they are out of date.
		/// </summary>
		public void RefreshNotifications()
		{
			if (LivesRestoredTimeUtc == null)
			{
				return;
			}

			Debug.Log("Local notification cancelled: " + LivesRestoredTextKey + " at " + LivesRestoredTimeUtc.Value.ToString("u"));
			LivesRestoredTimeUtc = null;
		}

		/// <summary>
		/// Replaces the reminders with one that tells the lives are full again after the given time.
		/// Nothing is scheduled when that time has already come.
		/// </summary>
		public void RefreshNotifications(TimeSpan livesRestoredIn)
		{
			RefreshNotifications();

			if (livesRestoredIn <= TimeSpan.Zero)
			{
				return;
			}

			LivesRestoredTimeUtc = TimeUtility.UtcNow + livesRestoredIn;
			Debug.Log("Local notification scheduled: \"" + Localization.Get(LivesRestoredTextKey) + "\" at " + LivesRestoredTimeUtc.Value.ToString("u"));
		}
	}
}
