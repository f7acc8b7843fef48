/*
 * On Awake, sets the UISprite's sprite name to the localized value of Key, so each language can
 * use its own sprite; missing keys are logged.
 */
using UnityEngine;

public class UISpriteLocalization : MonoBehaviour
{
    public string Key;

    void Awake()
    {
        var uiSprite = GetComponent<UISprite>();

        if (uiSprite != null)
        {
            if (Localization.Exists(Key))
            {
                uiSprite.spriteName = Localization.Get(Key);
            }
            else
            {
                Debug.LogError("Localization key not found: " + Key);
            }
        }
    }
}
