// Stand-in for NGUI's UIRoot: the top of an NGUI hierarchy, with a fixed virtual screen height
// (manualHeight). It scales itself so that the virtual height spans two world units, as NGUI's
// orthographic camera expects, and lists the enabled roots.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public int manualHeight = 720;

	private int activeHeight
	{
		get { return Mathf.Max(2, manualHeight); }
	}

	// The size of a screen pixel in virtual pixels.
	public float pixelSizeAdjustment
	{
		get { return Screen.height > 0 ? (float)activeHeight / Screen.height : 1f; }
	}

	private void OnEnable()
	{
		list.Add(this);
	}

	private void OnDisable()
	{
		list.Remove(this);
	}

	private void Start()
	{
		UpdateScale();
	}

	private void Update()
	{
		UpdateScale();
	}

	private void UpdateScale()
	{
		float size = 2f / activeHeight;
		var scale = transform.localScale;
		if (scale.x != size || scale.y != size || scale.z != size)
		{
			transform.localScale = new Vector3(size, size, size);
		}
	}
}
