namespace BuildSettings
{
	/// <summary>
	/// What the platform of this build offers (store purchases, ads, push, store rating, touch,
	/// vibration). The values come from the build profile; a value set from code, e.g. by a test,
	/// takes the place of the profile's.
	/// </summary>
	public static class PlatformInfo
	{
		private static bool? _iapSupported;
		private static bool? _adsSupported;
		private static bool? _pushSupported;
		private static bool? _storeRateSupported;
		private static bool? _touchSupported;
		private static bool? _touchOrMouseSupported;
		private static bool? _vibrationSupported;

		public static bool IAPSupported
		{
			get { return _iapSupported ?? (Profile != null && Profile.IAPSupported); }
			set { _iapSupported = value; }
		}

		public static bool AdsSupported
		{
			get { return _adsSupported ?? (Profile != null && Profile.AdsSupported); }
			set { _adsSupported = value; }
		}

		public static bool PushSupported
		{
			get { return _pushSupported ?? (Profile != null && Profile.PushSupported); }
			set { _pushSupported = value; }
		}

		public static bool StoreRateSupported
		{
			get { return _storeRateSupported ?? (Profile != null && Profile.StoreRateSupported); }
			set { _storeRateSupported = value; }
		}

		public static bool TouchSupported
		{
			get { return _touchSupported ?? (Profile != null && Profile.TouchSupported); }
			set { _touchSupported = value; }
		}

		public static bool TouchOrMouseSupported
		{
			get { return _touchOrMouseSupported ?? (Profile != null && Profile.TouchOrMouseSupported); }
			set { _touchOrMouseSupported = value; }
		}

		public static bool VibrationSupported
		{
			get { return _vibrationSupported ?? (Profile != null && Profile.VibrationSupported); }
			set { _vibrationSupported = value; }
		}

		private static AppVersionProfile Profile
		{
			get { return AppVersionProfile.Profile; }
		}
	}
}
