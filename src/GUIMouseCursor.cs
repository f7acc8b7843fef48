/*
 * Runs the UI cursor for mouse, touch and gamepad. Each LateUpdate picks the control device. The
 * IsGSGameKit profile, or every joystick having had axis activity more recently than the mouse,
 * selects gamepad mode; this hides the system cursor and sends NGUI's UICamera position and button
 * queries to this component's virtual cursor and Rewired "Mouse" actions. Otherwise the overrides
 * are removed and the system cursor is shown. In gamepad mode, outside active play, the movement
 * axis moves a cursor object, and Position reports the current cursor position to other code.
 */
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

public class GUIMouseCursor : MonoBehaviour
{
	[SerializeField][FormerlySerializedAs("WindowsCursor")][UsedImplicitly(ImplicitUseKindFlags.Assign)]
	private Texture2D _windowsCursor;
	[SerializeField][UsedImplicitly(ImplicitUseKindFlags.Assign)]
	private GameObject _cursorObject;

	/// <summary>
	/// Compared with the squared axis length, so the stick must move past 0.02 before the cursor
	/// moves.
	/// </summary>
	const float _gamepadDeadZone = 0.02f;
	
	private static GUIMouseCursor _instance;

	public static ControlDevice ControlType
	{
		get;
		private set;
	}

	[SerializeField][UsedImplicitly(ImplicitUseKindFlags.Assign)]
	private float _gamepadAcceleration = 600f;

	[SerializeField][UsedImplicitly(ImplicitUseKindFlags.Assign)]
	private float _gamekitGamepadAcceleration = 400f;

	[SerializeField][UsedImplicitly(ImplicitUseKindFlags.Assign)]
	private float _mouseAcceleration = 50f;
	[SerializeField][UsedImplicitly(ImplicitUseKindFlags.Assign)]
	private float _hoverSpeed = 50f;
	[SerializeField][UsedImplicitly(ImplicitUseKindFlags.Assign)]
	private float _hoverLerp = 1f;

	[SerializeField][UsedImplicitly(ImplicitUseKindFlags.Assign)]
	private float _snapDelay = 0.5f;

	private float _lastMoveTime;

	public static bool Hide;

	private Vector2 _cursorPosition;

	private Transform _transform;
	private UICamera _uiCamera;
	
	public static Vector2 Position
	{
		get
		{
			// With no instance the real mouse position is returned; otherwise the tracked cursor,
			// which follows the mouse outside gamepad mode.
			return _instance == null ? Rewired.ReInput.controllers.Mouse.screenPosition : _instance._cursorPosition;
		}
	}

	private void Awake()
	{
		_instance = this;

		_transform = _cursorObject.transform;
		_cursorPosition = new Vector2(Screen.width/2f, Screen.height/2f);

		_uiCamera = GetComponentInParent<UIRoot>().GetComponentInChildren<UICamera>();

		Cursor.SetCursor(_windowsCursor, new Vector2(0f, 0f), CursorMode.Auto);

		RefreshControls();
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	private bool GetMouseButtonDownOverrride(int i)
	{
		// "Mouse" plus the index names actions such as Mouse0; while the cursor is inactive the
		// buttons report nothing, so gamepad presses during play do not click the UI.
		return _active && Rewired.ReInput.players.GetPlayer(0).GetButtonDown("Mouse" + i);
	}

	private bool GetMouseButtonUpOverrride(int i)
	{
		return _active && Rewired.ReInput.players.GetPlayer(0).GetButtonUp("Mouse" + i);
	}

	private bool GetMouseButtonOverrride(int i)
	{
		return _active && Rewired.ReInput.players.GetPlayer(0).GetButton("Mouse" + i);
	}

	private Vector3 MousePostionOverride()
	{
		return _cursorPosition;
	}

	private void RefreshControls()
	{
	    // && binds tighter than ||, so the IsGSGameKit profile alone forces gamepad mode;
	    // otherwise at least one joystick is needed, which also keeps Min off an empty sequence,
	    // and the mouse must have been idle longer than every joystick.
	    if (BuildSettings.AppVersionProfile.IsGSGameKit || Rewired.ReInput.controllers.joystickCount !=0 &&  Rewired.ReInput.controllers.Mouse.GetLastTimeAnyAxisActive() < Rewired.ReInput.controllers.Joysticks.Min(j=>j.GetLastTimeAnyAxisActive()))
		{
			_uiCamera.mousePostionOverride = MousePostionOverride;
			_uiCamera.getMouseButtonOverrride = GetMouseButtonOverrride;
			_uiCamera.getMouseButtonUpOverrride = GetMouseButtonUpOverrride;
			_uiCamera.getMouseButtonDownOverrride = GetMouseButtonDownOverrride;

			SetCursor(false);
			ControlType = ControlDevice.Gamepad;
		}
		else
		{
			_uiCamera.mousePostionOverride = null;
			_uiCamera.getMouseButtonOverrride = null;
			_uiCamera.getMouseButtonUpOverrride = null;
			_uiCamera.getMouseButtonDownOverrride = null;

			SetCursor(true);
			// Touch is chosen on touch-capable devices unless the profile is IsSteam, otherwise
			// mouse.
			ControlType = Input.touchSupported && !BuildSettings.AppVersionProfile.IsSteam ? ControlDevice.Touch : ControlDevice.Mouse;
		}
	}

	private bool _active;

	private void LateUpdate()
	{
	    // Holding Left Alt forces the system cursor for this frame and skips the gamepad handling.
	    if (Input.GetKey(KeyCode.LeftAlt))
	    {
	        SetCursor(true);
	        ControlType = Input.touchSupported && !BuildSettings.AppVersionProfile.IsSteam ? ControlDevice.Touch : ControlDevice.Mouse;
	        return;
	    }

		RefreshControls();

		// The virtual cursor works only in gamepad mode and when Global is missing, paused, won or
		// lost, or when the hit range is hidden and no warming is playing.
		_active = ControlType == ControlDevice.Gamepad && (Global.Instance == null || Global.Instance.GamePause ||  Global.Instance.IsLevelComplete || Global.Instance.IsGameOver || (Global.Instance.HideHitRange && !WarmingController.Instance.IsWarmingPlaying));
		CheckHide();

		if (_active && !Hide)
	    {
	        // Update the position of the mouse cursor with the movement axis
	        var gamepadAcceleration = BuildSettings.AppVersionProfile.IsGSGameKit && !Application.isEditor ? _gamekitGamepadAcceleration : _gamepadAcceleration;
	        // The movement is axis times acceleration times frame time times screen height, with
	        // 720 standing in for the height in the editor, so speed scales with resolution.
	        var movementAxis = InputHelper.MovementAxis.sqrMagnitude > _gamepadDeadZone * _gamepadDeadZone ? InputHelper.MovementAxis : Vector2.zero;
			var mousetranslation = movementAxis * gamepadAcceleration * Time.deltaTime;
			mousetranslation *= Application.isEditor ? 720f : Screen.height;

			if (!Mathf.Approximately(mousetranslation.magnitude, 0))
			{
				_cursorPosition += mousetranslation;

				_lastMoveTime = Time.time;
			}

			// Clamping keeps the cursor inside the screen bounds.
			_cursorPosition.x = Mathf.Clamp(_cursorPosition.x, 0f, Screen.width);
			_cursorPosition.y = Mathf.Clamp(_cursorPosition.y, 0f, Screen.height);

			// The screen point is turned into world space through the UI camera, then into the
			// parent's local space; the cast drops z.
			_transform.localPosition = (Vector2)_transform.parent.InverseTransformPoint(_uiCamera.cachedCamera.ScreenToWorldPoint(_cursorPosition));
	    }
		else
		{
			// Outside gamepad mode the tracked position follows the real mouse, so gamepad control
			// starts from where the mouse was.
			_cursorPosition = Rewired.ReInput.controllers.Mouse.screenPosition;
		}
	}

	private void CheckHide()
	{
		if (Hide)
		{
			SetCursor(false);
			_cursorObject.SetActive(false);
		}
		else
		{
			RefreshControls();

			_cursorObject.SetActive(_active);
		}
	}

	private void SetCursor(bool visible)
	{
		// Changes apply only when visibility flips; hiding also locks the cursor, while showing
		// unlocks it and reapplies the custom texture.
		if (Cursor.visible != visible)
		{
			if (visible)
			{
				Cursor.SetCursor(_windowsCursor, new Vector2(0f, 0f), CursorMode.Auto);
			}

			Cursor.visible = visible;
			Cursor.lockState = visible ? CursorLockMode.None : CursorLockMode.Locked;
		}
	}

	public enum ControlDevice
	{
		Gamepad,
		Mouse,
		Touch
	}
}
