/*
 * Triggers device vibration through the Android vibrator system service, gated by an on/off
 * setting stored in PlayerPrefs. The first vibration request builds a cached action that holds the
 * Java vibrator object, and later calls reuse it.
 */
using UnityEngine;

public class Vibrator
{
	private const string _vibrationKey = "vibration";
	
	static VibrationProfile _profile;
	
	static bool? _enabled;

	public static bool Enabled
	{
		get 
		{ 
			if (_enabled == null)
				_enabled = PlayerPrefs.GetInt (_vibrationKey, 1) == 1;
			return _enabled.Value; 
		}
		set 
		{ 
			_enabled = value; 
			PlayerPrefs.SetInt(_vibrationKey, value ? 1 : 0);
		}
	}

	private static void Init()
	{
		_profile = Resources.Load<VibrationProfile>("DesignData/Common/VibrationProfile");
		
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject vibrator = activity.Call<AndroidJavaObject>("getSystemService", "vibrator");
		bool hasVibrator = vibrator.Call<bool>("hasVibrator");
		
		_vibrateAction = time =>
		{
			// On devices without a vibrator the cached action does nothing, and since it stays
			// cached the service lookup is not repeated.
			if (!hasVibrator)
				return;
			// Converts seconds to milliseconds, so 0.15 becomes 150.
			long millisecondsTime = Mathf.RoundToInt(time * 1000f);
			vibrator.Call("vibrate", millisecondsTime);
		};
	}
	
	public static void Vibrate(float time)
	{
		if (!Enabled)
			return;
        if(_vibrateAction==null)
			Init();
        if (_vibrateAction != null)
			_vibrateAction (time);
	}
	
	public static void Vibrate()
	{
		if (!Enabled)
			return;
        if(_vibrateAction==null)
			Init();
        // The parameterless overload uses the duration from the loaded VibrationProfile.
        if (_vibrateAction != null)
			_vibrateAction (_profile.VibrationTime);
	}


	static System.Action<float> _vibrateAction = null;
}
