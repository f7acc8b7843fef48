using UnityEngine;

public class InputHelper : MonoBehaviour
{
	private static InputHelper _instance;

	public static bool LeftTabButtonDown
	{
	    // Button and axis numbers are Rewired action ids for player 0.
	    get { return _player.GetButtonDown(13); }
	}

	public static bool RightTabButtonDown
	{
	    get { return _player.GetButtonDown(14); }
	}

	public static bool LeftHitDown
	{
	    get { return _player.GetButtonDown(0);}
	}

	public static bool RightHitDown
	{
	    get { return _player.GetButtonDown(1);}
	}

	public static Vector2 MovementAxis
	{
	    get { return _player.GetAxis2D(10, 9);}
	}

	public static Vector2 GamepadScroll
	{
	    get { return _player.GetAxis2D(8, 7);}
	}

	public static Vector2 MouseScroll
	{
	    get { return _player.GetAxis2D(16, 15); }
	}

	public static bool BackButtonDown
	{
	    get { return _player.GetButtonDown(12);}
	}

	public static bool MenuButtonDown
	{
	    get { return _player.GetButtonDown(11);}
	}

	private static Rewired.Player _player;

	/// <summary>
	/// Creates a single persistent helper object; later calls do nothing.
	/// </summary>
	public static void Init()
	{
		if (_instance != null)
		{
			return;
		}

		var go = new GameObject("InputHelper");
		_instance = go.AddComponent<InputHelper>();

		DontDestroyOnLoad(go);
	}

	private void Awake()
	{
		_player = Rewired.ReInput.players.GetPlayer(0);
	}

    // Refetch player since it can change after awake befor component active
	private void LateUpdate()
	{
		_player = Rewired.ReInput.players.GetPlayer(0);
	}
}
