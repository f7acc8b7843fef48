using UnityEngine;

namespace GameAssets
{
	/// <summary>
	/// Frame rate overlay for testing on devices, switched from the map's debug buttons. The first
	/// switch-on creates its object, which then stays across scene loads.
	/// </summary>
	public class FPSCounter : MonoBehaviour
	{
		/// <summary>
		/// Seconds over which frames are averaged before the shown value changes.
		/// </summary>
		private const float UpdateInterval = 0.5f;

		private static FPSCounter _instance;
		private static bool _isFPSEnabed;

		private float _elapsed;
		private int _frames;
		private string _text = string.Empty;

		public static bool IsFPSEnabed
		{
			get
			{
				return _isFPSEnabed;
			}
			set
			{
				_isFPSEnabed = value;
				if (value && _instance == null)
				{
					var go = new GameObject("FPSCounter");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<FPSCounter>();
				}

				if (_instance != null)
				{
					_instance.enabled = value;
				}
			}
		}

		private void OnEnable()
		{
			_elapsed = 0f;
			_frames = 0;
			_text = string.Empty;
		}

		private void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}

		/// <summary>
		/// Unscaled time, so slow motion does not lower the count. Example: 30 frames in 0.5 s show
		/// "60.0 FPS".
		/// </summary>
		private void Update()
		{
			_elapsed += Time.unscaledDeltaTime;
			_frames++;
			if (_elapsed < UpdateInterval)
			{
				return;
			}

			_text = (_frames / _elapsed).ToString("0.0") + " FPS";
			_elapsed = 0f;
			_frames = 0;
		}

		private void OnGUI()
		{
			GUI.Label(new Rect(10, 10, 120, 20), _text);
		}
	}
}
