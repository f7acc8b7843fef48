// Stand-in for the Unbiased Time plugin's UnbiasedTime: a clock that device clock changes cannot fool;
// here it is the system clock.
using System;

public static class UnbiasedTime
{
	public static DateTime UtcNow
	{
		get { return DateTime.UtcNow; }
	}

	public static DateTime Now
	{
		get { return DateTime.Now; }
	}
}
