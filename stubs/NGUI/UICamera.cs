// Stand-in for NGUI's UICamera: the event source of the NGUI screens. Headless there is no geometry
// to hit, so the host drives it: SimulateClick/SimulatePress/SimulateDrag... send the messages that
// NGUI would send to the object under the pointer (OnPress, OnClick, OnDragStart, OnDrag, ...) and
// raise the static onPress/onDrag events; Raycast answers from the PointerOverUI flag. The
// project's input override hooks are kept as set.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// Host hook: what Raycast answers, i.e. whether the pointer is over an NGUI widget (default
	// false: taps land on the game).
	public static bool PointerOverUI;

	public static Action<GameObject, bool> onPress;
	public static Action<GameObject, Vector2> onDrag;

	public static GameObject hoveredObject;

	private static GameObject mSelected;
	private static GameObject mDragged;
	private static GameObject mDragOver;

	// The project's hooks that replace the mouse position and buttons (gamepad-driven cursor).
	public Func<Vector3> mousePostionOverride;
	public Func<int, bool> getMouseButtonOverrride;
	public Func<int, bool> getMouseButtonUpOverrride;
	public Func<int, bool> getMouseButtonDownOverrride;

	private Camera mCam;

	public Camera cachedCamera
	{
		get
		{
			if (mCam == null)
			{
				mCam = GetComponent<Camera>();
			}
			return mCam;
		}
	}

	// The object that was pressed last; changing it sends OnSelect(false) and OnSelect(true).
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value)
			{
				return;
			}
			var before = mSelected;
			mSelected = value;
			Notify(before, "OnSelect", false);
			Notify(value, "OnSelect", true);
		}
	}

	public static bool Raycast(Vector3 inPos)
	{
		return PointerOverUI;
	}

	private static void Begin(GameObject go)
	{
		hoveredObject = go;
	}

	// Host hook: a tap on the object: it is pressed (and selected), released, then clicked, as NGUI
	// does for a touch that does not move. False when the object is missing or inactive.
	public static bool SimulateClick(GameObject go)
	{
		if (!NGUITools.GetActive(go))
		{
			return false;
		}
		SimulatePress(go, true);
		SimulatePress(go, false);
		Begin(go);
		Notify(go, "OnClick", null);
		return true;
	}

	// Host hook: the pointer goes down on (pressed) or up from the object.
	public static void SimulatePress(GameObject go, bool pressed)
	{
		Begin(go);
		if (pressed)
		{
			selectedObject = go;
		}
		if (onPress != null)
		{
			onPress(go, pressed);
		}
		Notify(go, "OnPress", pressed);
	}

	// Host hook: the pressed object is dragged by delta pixels; the first step starts the drag.
	public static void SimulateDrag(GameObject go, Vector2 delta)
	{
		Begin(go);
		if (mDragged != go)
		{
			mDragged = go;
			mDragOver = null;
			Notify(go, "OnDragStart", null);
		}
		if (onDrag != null)
		{
			onDrag(go, delta);
		}
		Notify(go, "OnDrag", delta);
	}

	// Host hook: during a drag the pointer moves onto the target (null: onto nothing). An object whose
	// collider is off is not hit, so the pointer is then over nothing.
	public static void SimulateDragOver(GameObject target)
	{
		var collider = target == null ? null : target.GetComponent<Collider>();
		if (collider != null && !collider.enabled)
		{
			target = null;
		}
		if (mDragged == null || mDragOver == target)
		{
			return;
		}
		Notify(mDragOver, "OnDragOut", mDragged);
		mDragOver = target;
		Notify(target, "OnDragOver", mDragged);
	}

	// Host hook: the drag ends over the object under the pointer (hoveredObject): it gets OnDrop and the
	// dragged one OnDragEnd.
	public static void SimulateDragEnd()
	{
		var dragged = mDragged;
		var over = mDragOver;
		if (dragged == null)
		{
			return;
		}
		Begin(over);
		Notify(over, "OnDrop", dragged);
		mDragged = null;
		mDragOver = null;
		Notify(dragged, "OnDragEnd", null);
	}

	// Sends a message to every script on an active object, as Unity's SendMessage does: a method of
	// that name taking the argument, or taking nothing; public or not. Exceptions are logged.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (!NGUITools.GetActive(go))
		{
			return;
		}
		foreach (var mb in go.GetComponents<MonoBehaviour>())
		{
			if (mb == null)
			{
				continue;
			}
			var method = FindHandler(mb.GetType(), funcName, obj);
			if (method == null)
			{
				continue;
			}
			try
			{
				var result = method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { obj });
				if (result is IEnumerator routine)
				{
					mb.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}
	}

	private static MethodInfo FindHandler(Type type, string name, object arg)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		MethodInfo withoutArgument = null;
		for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (var method in t.GetMethods(flags))
			{
				if (method.Name != name)
				{
					continue;
				}
				var parameters = method.GetParameters();
				if (parameters.Length == 1 && arg != null && parameters[0].ParameterType.IsInstanceOfType(arg))
				{
					return method;
				}
				if (parameters.Length == 0 && withoutArgument == null)
				{
					withoutArgument = method;
				}
			}
		}
		return withoutArgument;
	}
}
