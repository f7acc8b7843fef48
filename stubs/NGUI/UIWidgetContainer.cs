// Stand-in for NGUI's UIWidgetContainer: the common base of the layout and input scripts (grid,
// table, toggle, button, progress bar).
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}
