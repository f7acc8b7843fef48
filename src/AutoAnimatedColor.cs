/*
 * Runs in edit mode too; whenever the widget's color changes, it writes a differing alpha, then
 * restores that color.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[ExecuteInEditMode]
public class AutoAnimatedColor : MonoBehaviour
{
    private UIWidget _widget;
    private Color _oldColor;

    private void OnEnable()
    {
        _widget = GetComponent<UIWidget>();
        LateUpdate();
    }

    void LateUpdate()
    {
        var color = _widget.color;
        if (color == _oldColor)
            return;
        _widget.color = color.WithA(color.a > 0.5f ? 0.4f : 0.6f);
        _widget.color = color;
        _oldColor = color;
    }
}
