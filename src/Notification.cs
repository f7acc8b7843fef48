/*
 * Writes the same text into every label. If an Icon is assigned, it sets the given sprite, or
 * hides the icon's object when the sprite is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class Notification:MonoBehaviour
{
    public Text[] Labels;
    public Image Icon;
    public void Init(string text, Color color, Sprite iconSprite)
    {
        foreach (var label in Labels)
        {
            label.text = text;
        }

        if (Icon != null)
        {
            if (iconSprite == null)
            {
                Icon.gameObject.SetActive(false);
            }
            else
            {
                Icon.sprite = iconSprite;
            }
        }
    }
}
