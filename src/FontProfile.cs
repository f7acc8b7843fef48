/*
 * Holds two reference fonts set on the asset, plus three fonts loaded from Resources through
 * weak-reference wrappers. Each loaded font is taken from a prefab's UIFont component.
 */
using UnityEngine;

public class FontProfile : ScriptableObject
{
    public UIFont KarateReferenceFont;
    public UIFont RobotoReferenceFont;

    public WeakReference<UIFont> KarateEuropeanFont =
        new WeakReference<UIFont>(() =>
            Resources.Load<GameObject>("GUI/Karate_Bastard").GetComponent<UIFont>());

    public WeakReference<UIFont> RobotoEuropeanFont =
        new WeakReference<UIFont>(() =>
            Resources.Load<GameObject>("GUI/Roboto").GetComponent<UIFont>());

    public WeakReference<UIFont> KarateUnicodeFont =
        new WeakReference<UIFont>(() =>
            Resources.Load<GameObject>("GUI/ArialUnicode").GetComponent<UIFont>());

    /// <summary>
    /// Returns the very same wrapper as KarateUnicodeFont, so both styles share one Unicode font.
    /// </summary>
    public WeakReference<UIFont> RobotoUnicodeFont
    {
        get
        {
            return KarateUnicodeFont;
        }
    }
}
