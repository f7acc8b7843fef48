// Stand-in for NGUI's NGUITools: adding a prefab's copy under a parent, destroying, activating (with
// NGUI's rule for children) and looking up the hierarchy.
using UnityEngine;
using Object = UnityEngine.Object;

public static class NGUITools
{
	// A copy of the prefab under the parent, at the parent's origin with no rotation, unit scale and
	// the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			var t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// Takes the object out of its parent at once (so the parent's child lists no longer hold it) and
	// destroys it at the end of the frame.
	public static void Destroy(Object obj)
	{
		if (obj == null)
		{
			return;
		}
		if (obj is Transform t)
		{
			obj = t.gameObject;
		}
		if (obj is GameObject go)
		{
			go.transform.parent = null;
		}
		Object.Destroy(obj);
	}

	// Activating an object also activates its children when none of them is active, and so on down.
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null)
		{
			return;
		}
		if (state)
		{
			Activate(go.transform);
		}
		else
		{
			go.SetActive(false);
		}
	}

	private static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		foreach (Transform child in t)
		{
			if (child.gameObject.activeSelf)
			{
				return;
			}
		}
		foreach (Transform child in t)
		{
			Activate(child);
		}
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		foreach (Transform child in go.transform)
		{
			SetActive(child.gameObject, state);
		}
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go == null ? null : FindInParents<T>(go.transform);
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (var t = trans; t != null; t = t.parent)
		{
			var comp = t.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
		}
		return null;
	}

	// Tells every rectangle in the object's hierarchy that its parent changed.
	public static void MarkParentAsChanged(GameObject go)
	{
		foreach (var rect in go.GetComponentsInChildren<UIRect>())
		{
			rect.ParentHasChanged();
		}
	}
}
