// Stand-in for NGUI's UILocalize: shows the text of its key (Localization.Get) on the label of its
// object, or names the sprite of a sprite, when it starts, when it is enabled again and when the
// language changes (OnLocalize).
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	private bool mStarted;

	private string value
	{
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				return;
			}
			var label = GetComponent<UILabel>();
			if (label != null)
			{
				label.text = value;
				return;
			}
			var sprite = GetComponent<UISprite>();
			if (sprite != null)
			{
				sprite.spriteName = value;
			}
		}
	}

	private void OnEnable()
	{
		if (mStarted)
		{
			OnLocalize();
		}
	}

	private void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	// With no key, the label's own text is the key.
	private void OnLocalize()
	{
		if (string.IsNullOrEmpty(key))
		{
			var label = GetComponent<UILabel>();
			if (label != null)
			{
				key = label.text;
			}
		}
		if (!string.IsNullOrEmpty(key))
		{
			value = Localization.Get(key);
		}
	}
}
