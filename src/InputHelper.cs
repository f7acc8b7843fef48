/*
 * Gives static access to player 0's Rewired actions: tab and hit presses, movement and scroll
 * axes, back and pause. Init creates a single persistent InputHelper object; its Awake and every
 * LateUpdate fetch player 0 again. The static properties read that cached player, so Init must
 * have run before they are used.
 */
using UnityEngine;

public class InputHelper : MonoBehaviour
{
	private static InputHelper _instance;

	public static bool LeftTabButtonDown
	{
	    get { return _player.GetButtonDown(RewiredActions.LeftTab); }
	}

	public static bool RightTabButtonDown
	{
	    get { return _player.GetButtonDown(RewiredActions.RightTab); }
	}

	public static bool LeftHitDown
	{
	    get { return _player.GetButtonDown(RewiredActions.LeftHit);}
	}

	public static bool RightHitDown
	{
	    get { return _player.GetButtonDown(RewiredActions.RightHit);}
	}

	public static Vector2 MovementAxis
	{
	    // Combines the two movement actions into one vector, which the UI cursor uses to move in
	    // gamepad mode.
	    get { return _player.GetAxis2D(RewiredActions.MoveHorizontal, RewiredActions.MoveVertical);}
	}

	public static Vector2 GamepadScroll
	{
	    get { return _player.GetAxis2D(RewiredActions.GamepadScrollHorizontal, RewiredActions.GamepadScrollVertical);}
	}

	public static Vector2 MouseScroll
	{
	    get { return _player.GetAxis2D(RewiredActions.MouseScrollHorizontal, RewiredActions.MouseScrollVertical); }
	}

	public static bool BackButtonDown
	{
	    get { return _player.GetButtonDown(RewiredActions.Back);}
	}

	public static bool MenuButtonDown
	{
	    get { return _player.GetButtonDown(RewiredActions.Pause);}
	}

	private static Rewired.Player _player;

	public static void Init()
	{
		// Repeated calls return early, keeping one instance that survives scene loads.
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
