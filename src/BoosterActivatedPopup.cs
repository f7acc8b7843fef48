/*
 * Shows an activated booster's sprite and localized name; Init fills it and destroys it three
 * seconds later.
 */
using UnityEngine;

public class BoosterActivatedPopup : MonoBehaviour
{
    [SerializeField]
    private UI2DSprite _boosterIcon;

    [SerializeField]
    private UILabel _boosterName;

	// Use this for initialization
	public void Init (AbstractBoosterProfile profile) {
	    _boosterIcon.sprite2D = profile.Sprite;
	    _boosterName.text = Localization.Get(profile.NameKey);
	    Destroy(gameObject, 3);
	}
}
