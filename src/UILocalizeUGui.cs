/*
 * Localizes a uGUI Text, or the InputField that displays through it, by key. OnLocalize runs on
 * Start and on every later enable and fetches the key's string through Localization.Get. When no
 * key is set, the Text's current content is taken as the key.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("NGUI/UI/Localize Unity GUI")]
[ExecuteInEditMode]
public class UILocalizeUGui : MonoBehaviour
{

	public string key;

	public string value
	{
		set
		{
			// A null or empty lookup leaves the current text in place.
			if (!string.IsNullOrEmpty(value))
			{
				Text component = base.GetComponent<Text>();
				InputField component2 = base.GetComponent<InputField>();
				// When the Text is the InputField's display, the InputField is written instead so
				// its own value stays in step.
				if (component2 != null && component2.textComponent == component)
				{
					component2.text = value;
				}
				else if (component != null)
				{
					component.text = value;
				}
				if (component != null)
				{
					component.SetAllDirty();
				}
			}
		}
	}

	private void OnEnable()
	{
		// The first enable comes before Start, which does the first localization itself.
		if (this.mStarted)
		{
			this.OnLocalize();
		}
	}

	private void Start()
	{
		this.mStarted = true;
		this.OnLocalize();
	}

	private void OnLocalize()
	{
		if (string.IsNullOrEmpty(this.key))
		{
			Text component = base.GetComponent<Text>();
			if (component != null)
			{
				this.key = component.text;
			}
		}
		if (!string.IsNullOrEmpty(this.key))
		{
			this.value = Localization.Get(this.key);
		}
	}

	private bool mStarted;
}
