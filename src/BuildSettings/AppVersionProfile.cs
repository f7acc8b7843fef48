using UniversalLib.Messages;
using UnityEngine;

namespace BuildSettings
{
	/// <summary>
	/// Settings of the build flavour: which store it is made for, which server it talks to and what
	/// the platform offers. One asset under Resources; the statics read it.
	/// </summary>
	public class AppVersionProfile : ScriptableObject
	{
		private const string ProfilePath = "BuildSettings/AppVersionProfile";

		private static AppVersionProfile _profile;

		public ServerController.ServerType ServerType = ServerController.ServerType.Production;

		/// <summary>
		/// Which of the production servers is used; the other server types ignore it.
		/// </summary>
		public int ServerIndex;

		public BuildType CurrentBuildType = BuildType.Android;

		public string BundleVersion;

		public RpcMessage.Platform ServerPlatform = RpcMessage.Platform.Android;

		/// <summary>
		/// Store key that purchase receipts are checked against (base64 X.509); empty means no receipt
		/// passes the check.
		/// </summary>
		public string StorePublicKey;

		// What the platform offers; PlatformInfo reads these.
		public bool IAPSupported;
		public bool AdsSupported;
		public bool PushSupported;
		public bool StoreRateSupported;
		public bool TouchSupported;
		public bool TouchOrMouseSupported;
		public bool VibrationSupported;

		/// <summary>
		/// Loaded from Resources on first use.
		/// </summary>
		public static AppVersionProfile Profile
		{
			get
			{
				if (_profile == null)
				{
					_profile = Resources.Load<AppVersionProfile>(ProfilePath);
					if (_profile == null)
					{
						Debug.LogError("Build settings not found at Resources/" + ProfilePath);
					}
				}

				return _profile;
			}
		}

		public static bool IsSteam
		{
			get { return IsBuildOf(BuildType.Steam); }
		}

		public static bool IsGSGameKit
		{
			get { return IsBuildOf(BuildType.GSGameKit); }
		}

		private static bool IsBuildOf(BuildType buildType)
		{
			AppVersionProfile profile = Profile;
			return profile != null && (profile.CurrentBuildType & buildType) != 0;
		}
	}
}
