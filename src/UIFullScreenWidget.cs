/*
 * Stretches the widget on this object over the whole UIRoot so that it overhangs by Border on each
 * side. The OnAwake flag chooses whether this happens in Awake or in Start, and it also runs in
 * the editor.
 */
using UnityEngine;

/// <summary>
/// Anchors this widget to the screen with a border around it.
/// </summary>

[ExecuteInEditMode]
public class UIFullScreenWidget : MonoBehaviour
{
    public bool OnAwake;
    public int Border = 10;

    void Awake()
    {
        if (OnAwake)
        {
            Refresh();
        }
    }

    void Start()
    {
        if (!OnAwake)
        {
            Refresh();
        }
    }

    [ContextMenu("Refresh")]
    private void Refresh()
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w == null)
        {
            return;
        }

        UIRoot root = w.GetComponentInParent<UIRoot>();
        if (root == null)
        {
            return;
        }

        // Example: a Border of 10 puts each edge 10 units outside the root, so the widget is 20
        // units wider and taller. Nothing happens if the widget or the root is missing.
        w.SetAnchor(root.gameObject, -Border, -Border, Border, Border);
    }
}
