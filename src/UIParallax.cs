/*
 * Moves an NGUI widget around its start position in line with device gravity from the gyroscope,
 * scaled by ParallaxFactor. On devices without a gyroscope it uses the static Gyro vector instead,
 * which OnValidate copies from the inspector. Start records the start position after two frames,
 * and only then does LateUpdate begin moving the widget, at a capped speed.
 */
using System.Collections;
using UnityEngine;

public class UIParallax : MonoBehaviour
{

	private IEnumerator Start()
	{
		yield return null;
		yield return null;
		if (SystemInfo.supportsGyroscope)
		{
			Input.gyro.enabled = true;
		}
		this._widget = base.GetComponent<UIWidget>();
		this._startPos = base.transform.localPosition;
		this.Gyro = (UIParallax._staticGyro = Vector3.zero);
		this._initialized = true;
		yield break;
	}

	private void OnValidate()
	{
		UIParallax._staticGyro = this.Gyro;
	}

	private void LateUpdate()
	{
		if (!this._initialized)
		{
			return;
		}
		Vector2 offest = this.GetOffest();
		Vector3 localPosition = base.transform.localPosition;
		// The step needed to reach the start position plus the current offset.
		Vector2 b = new Vector2(offest.x + this._startPos.x - localPosition.x, offest.y + this._startPos.y - localPosition.y);
		// Capped at _maxSpeed units per second, about 3.3 units per frame at 60 fps.
		b = Vector3.ClampMagnitude(b, Time.deltaTime * this._maxSpeed);
		NGUIMath.MoveRect(this._widget, b.x, b.y);
	}

	private Vector2 GetOffest()
	{
		if (SystemInfo.supportsGyroscope)
		{
			// With the default factor (20, 0) only x moves, by 20 times the gravity x component.
			return Vector3.Scale(Input.gyro.gravity, this.ParallaxFactor);
		}
		return Vector3.Scale(UIParallax._staticGyro, this.ParallaxFactor);
	}

	private void OnDestroy()
	{
		// Turns off the gyroscope that Start turned on.
		if (SystemInfo.supportsGyroscope)
		{
			Input.gyro.enabled = false;
		}
	}

	public Vector2 ParallaxFactor = new Vector2(20f, 0f);

	private UIWidget _widget;

	private Vector2 _startPos;

	private bool _initialized;

	private float _maxSpeed = 200f;

	public Vector3 Gyro;

	private static Vector3 _staticGyro;
}
