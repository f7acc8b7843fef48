/*
 * Turns a sprite's rendering off whenever its alpha is at most 0.005 and back on above that.
 */
using UnityEngine;

public class InvisibleSpriteDisabler : MonoBehaviour
{
    private void OnEnable()
    {
        _sprite = GetComponent<UIBasicSprite>();
    }

    private void Update()
    {
        _sprite.enabled = _sprite.color.a > 0.005f;
    }

    private UIBasicSprite _sprite;
}
