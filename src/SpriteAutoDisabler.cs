/*
 * Toggles a UI rect by horizontal distance from the main menu camera: visible within 0.7 screen
 * widths, rechecked each frame while nearby and about every quarter second when the camera is
 * still or the object lies beyond three times that distance.
 */
using System.Collections;
using UnityEngine;

public class SpriteAutoDisabler : MonoBehaviour
{
	private UIRect _rect;

	private Vector3 _oldCamPos;

	/// <summary>
	///   Флаг видимости.
	/// </summary>
	public bool Visible = true;

	private void Start()
	{
		_rect = GetComponent<UIRect>();
		StartCoroutine(AutoDisableCoroutine());
	}

	private IEnumerator AutoDisableCoroutine()
	{
		yield return null;
		yield return null;
		yield return null;

		yield return new WaitForSeconds(Random.Range(0.0f, 0.3f));

		WaitForSeconds wait = new WaitForSeconds(Random.Range(0.25f, 0.33f));
		while (true)
		{
			Vector3 camPos = MainMenuCameraController.Instance.Pos;
			// Camera moves under one unit add a slow wait before the recheck.
			if ((_oldCamPos - camPos).sqrMagnitude < 1.0f)
			{
				yield return wait;
			}

			_oldCamPos = camPos;

			Vector3 pos = transform.position;

			float width = MainMenuCameraController.Instance.ScreenWidth * 0.7f;
			Visible = Mathf.Abs(pos.x - camPos.x) < width;
			if (_rect != null)
			{
				_rect.enabled = Visible;
			}

			if (Mathf.Abs(pos.x - camPos.x) > width * 3.0f)
			{
				yield return wait;
			}
			else
			{
				yield return null;
			}
		}
	}
}
