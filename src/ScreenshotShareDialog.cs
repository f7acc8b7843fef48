/*
 * Shows a captured screenshot with a description field. Init must supply the texture and callback
 * before either button is used. Each button reports to the callback once and then closes the
 * dialog through MainMenuController.
 */
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;

public class ScreenshotShareDialog : MonoBehaviour
{
	[UsedImplicitly, SerializeField] private UITexture _texture;
	[UsedImplicitly, SerializeField] private UIInput _descriptionInput;

	private ScreenshotShareCallback _callback;

	// Use this for initialization
	private void Start()
	{
		Analytics.LogScreen("Screenshot share");
	}

	public void Init(Texture screenshot, ScreenshotShareCallback callback)
	{
		_texture.mainTexture = screenshot;
		_callback = callback;
	}

	[UsedImplicitly]
	public void ShareClick()
	{
		_callback(true, _descriptionInput.value);
		MainMenuController.Instance.HideDialog();
	}

	[UsedImplicitly]
	public void CancelClick()
	{
		// Cancelling passes a null description.
		_callback(false, null);
		MainMenuController.Instance.HideDialog();
	}

	public delegate void ScreenshotShareCallback(bool confirmed, string description);
}
