/*
 * Scrolls a texture sideways by moving the UV x offset by Speed per second, wrapped into 0..1. It
 * works on a uGUI RawImage, an NGUI UITexture on the same object, or both. For the RawImage the UV
 * width also follows the rect width.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMovingArrows : MonoBehaviour
{

	private void Awake()
	{
		this._rawImage = base.GetComponent<RawImage>();
		this._uiTex = base.GetComponent<UITexture>();
		if (this._rawImage != null)
		{
			this._transform = this._rawImage.rectTransform;
		}
	}

	private void Update()
	{
		if (this._rawImage != null)
		{
			Rect uvRect = this._rawImage.uvRect;
			// The UV width is proportional to the rect width; a rect 729.6 wide gives 1.42.
			uvRect.width = this._transform.rect.width * 0.71f / 364.8f;
			if (!Mathf.Approximately(this.Speed, 0f))
			{
				// Mathf.Repeat keeps x in [0, 1) however long it scrolls.
				uvRect.x = Mathf.Repeat(uvRect.x + Time.deltaTime * this.Speed, 1f);
			}
			this._rawImage.uvRect = uvRect;
		}
		if (this._uiTex != null)
		{
			Rect uvRect2 = this._uiTex.uvRect;
			if (!Mathf.Approximately(this.Speed, 0f))
			{
				uvRect2.x = Mathf.Repeat(uvRect2.x + Time.deltaTime * this.Speed, 1f);
			}
			this._uiTex.uvRect = uvRect2;
		}
	}

	public float Speed;

	private RawImage _rawImage;

	private UITexture _uiTex;

	private RectTransform _transform;
}
