using System;

namespace BuildSettings
{
	/// <summary>
	/// Store flavours a build is made for. A flag mask, so one UIPlatformSwitch can target several
	/// flavours at once; bits are stored as ints in assets, so new flavours take the next free bit.
	/// </summary>
	[Flags]
	public enum BuildType
	{
		None = 0,
		Android = 1 << 0,
		IOS = 1 << 1,
		Steam = 1 << 2,
		GSGameKit = 1 << 3
	}
}
