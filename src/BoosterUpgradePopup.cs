/*
 * Popup for a granted or upgraded booster, with a header chosen by whether it is new; OK destroys
 * it.
 */
using UnityEngine;

public class BoosterUpgradePopup : MonoBehaviour
{
    public UISprite IconSprite;
    public UILabel NameLabel;
    public UILabel DescriptionLabel;
    public UILabel TopLabel;

    public void Init(AbstractBoosterProfile booster)
    {
        IconSprite.spriteName = booster.SpriteName;
        NameLabel.text = Localization.Get(booster.NameKey);
        // Descriptions are indexed by Level minus one, so Level 1 uses the first key.
        DescriptionLabel.text = Localization.Get(booster.DescriptionKeys[booster.Level - 1]);
        TopLabel.text = Localization.Get(booster.IsNewBooster ? "popup_boosters_free_descr" : "popup_boosters_new_lvl");
    }

    public void OkClick()
    {
        NGUITools.Destroy(gameObject);
    }
}
