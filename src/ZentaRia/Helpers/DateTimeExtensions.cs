using System;
using ZentaRia.Utility;

namespace ZentaRia.Helpers
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The game day the time falls in, counted as TimeUtility counts it.
        /// </summary>
        public static int ToDayIndexUtc(this DateTime time)
        {
            return TimeUtility.ToDayIndexUtc(time);
        }
    }
}
