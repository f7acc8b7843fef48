/*
 * Supplies a game clock that follows server time rather than the raw device clock, and derives
 * game-day boundaries and indices from it. The clock is UnbiasedTime's reading plus a stored
 * offset. The first read or write of that offset adds this component to InGameData's object. The
 * component's Awake loads the saved offset and re-derives it from DateTime.UtcNow once more than a
 * day has passed since the last sync. Start then asks ServerController for UTC time, and the
 * answer replaces the offset. Every change to the offset is saved to EncryptedPlayerPrefs.
 */
using System;
using UnityEngine;
using UniversalLib;



namespace ZentaRia.Utility
{
    public class TimeUtility : MonoBehaviour
    {
        // ReSharper disable once HeapView.PossibleBoxingAllocation
        private readonly TimeSpan _timeSyncInterval = TimeSpan.FromDays(1);



        private static TimeUtility _instance;

        private static TimeSpan _unbiasedTimeOffset;



        private const string LastSyncTimeKey = "TimeManager.LastSyncTime";
        private const string UnbiasedTimeOffsetKey = "TimeManager.UnbiasedTimeOffset";



        /// <summary>
        /// Example: with an offset of two hours, a platform reading of 10:30 gives 12:30.
        /// </summary>
        public static DateTime UtcNow => UnbiasedTime.UtcNow + UnbiasedTimeOffset;

        public static DateTime Now => UnbiasedTime.Now + UnbiasedTimeOffset;

        /// <summary>
        /// Whole game days between the fixed epoch and the start of the current game day.
        /// </summary>
        public static int DayIndex => ToDayIndexUtc(UtcNow);

        public static TimeSpan TimeToNewDay
        {
            get
            {
// ReSharper disable once PossibleInvalidOperationException
// ReSharper disable once HeapView.PossibleBoxingAllocation
                var current = ToNewDayTimeUtc(UtcNow + TimeSpan.FromDays(1)) ?? DateTime.UtcNow.Date + PlayerProgressBase.NewDayUTCTime + TimeSpan.FromDays(1);
                return current - UtcNow;
            }
        }

        private DateTime PlatformUtcNow => UnbiasedTime.UtcNow;

        private static TimeSpan UnbiasedTimeOffset
        {
            get
            {
                // On an active object AddComponent runs Awake at once, which sets _instance and
                // loads the saved offset before it is returned.
                if(_instance == null)
                    InGameData.Instance.gameObject.AddComponent<TimeUtility>();

                return _unbiasedTimeOffset;
            }

            set
            {
                if(_instance == null)
                    InGameData.Instance.gameObject.AddComponent<TimeUtility>();

                _unbiasedTimeOffset = value;
                EncryptedPlayerPrefs.SetObject(UnbiasedTimeOffsetKey, value);
            }
        }


        private void Awake()
        {
            _instance = this;

            // load current time
            UnbiasedTimeOffset = EncryptedPlayerPrefs.GetObject(UnbiasedTimeOffsetKey, TimeSpan.Zero);
            // On first launch no sync time is saved, so the default DateTime makes the check below
            // always pass.
            var lastSyncTime = EncryptedPlayerPrefs.GetObject(LastSyncTimeKey, default(DateTime)); 

            // It may re-sync even different device time but that should not matter
            // When re-syncing, it always save the time offset.
            if (PlatformUtcNow > lastSyncTime + _timeSyncInterval)
            {
                // Until the server answers, the offset is the gap between DateTime.UtcNow and the
                // platform clock.
                UnbiasedTimeOffset = DateTime.UtcNow - PlatformUtcNow;
                EncryptedPlayerPrefs.SetObject(LastSyncTimeKey, PlatformUtcNow);
            }
        }

        private void Start()
        {
            ServerController.Instance.GetUtcTime(ServerTimeCallback);
        }

        private void OnDestroy()
        {
            _instance = null;
        }



        private void ServerTimeCallback(DateTime serverUtc)
        {
            // The server's time replaces the offset, so later reads are server time plus the
            // elapsed platform time.
            UnbiasedTimeOffset = serverUtc - PlatformUtcNow;

            EncryptedPlayerPrefs.SetObject(LastSyncTimeKey, PlatformUtcNow);
        }



        private static DateTime? ToNewDayTimeUtc(DateTime time)
        {
            // The default DateTime gives null, and ToDayIndexUtc turns that into day 0.
            if (time == default(DateTime))
            {
                return null;
            }

// ReSharper disable once PossibleInvalidOperationException
// ReSharper disable once HeapView.PossibleBoxingAllocation
            return time.Date + PlayerProgressBase.NewDayUTCTime - (time.TimeOfDay >= PlayerProgressBase.NewDayUTCTime ? TimeSpan.FromDays(0) : TimeSpan.FromDays(1));
        }

        // ReSharper disable once InconsistentNaming
        public static int ToDayIndexUtc(DateTime time)
        {
            var start = ToNewDayTimeUtc(time);
            if (start == null)
            {
                return 0;
            }

            var offset = new DateTime(2000, 1, 1);
            // ReSharper disable once PossibleInvalidOperationException
            return (int)(start.Value - offset).TotalDays;
        }
    }
}
