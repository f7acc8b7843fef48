using UnityEngine;

/// <summary>
/// Text panel of a tutorial step, on the combat HUD or over the map.
/// </summary>
public class TutorialGuiNote : MonoBehaviour
{
    public UILabel Note;

    public void SetTextKey(string textKey)
    {
        Note.text = Localization.Get(textKey);
    }
}
