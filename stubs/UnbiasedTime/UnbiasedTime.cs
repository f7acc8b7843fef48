// Stand-in for the Unbiased Time plugin's UnbiasedTime: a clock that device clock changes cannot fool;
// here it is the system clock, which a test may move on by Offset (time passing on the device).
using System;

public static class UnbiasedTime
{
	public static TimeSpan Offset;

	public static DateTime UtcNow
	{
		get { return DateTime.UtcNow + Offset; }
	}

	public static DateTime Now
	{
		get { return DateTime.Now + Offset; }
	}
}
