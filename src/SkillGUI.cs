using UnityEngine;

/// <summary>
/// A skill's icon on the combat HUD: it fills up as the skill charges, and its slot's tweens play
/// again as a splash when the skill fires.
/// </summary>
public class SkillGUI
{
    private readonly UI2DSprite _icon;

    public SkillGUI(UI2DSprite icon)
    {
        _icon = icon;
    }

    public float Percent
    {
        set
        {
            if (_icon != null)
            {
                _icon.fillAmount = value;
            }
        }
    }

    public void MakeSplash()
    {
        if (_icon == null)
        {
            return;
        }

        var slot = _icon.transform.parent != null ? _icon.transform.parent : _icon.transform;
        foreach (var tweener in slot.GetComponentsInChildren<UITweener>(true))
        {
            tweener.ResetToBeginning();
            tweener.PlayForward();
        }
    }
}
