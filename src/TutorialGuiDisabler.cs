using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a part of the combat HUD that a tutorial hides until one of its steps shows it. The
/// steps also find the part here to place their bubbles on it.
/// </summary>
public class TutorialGuiDisabler : MonoBehaviour
{
    public enum GuiType
    {
        Health
    }

    private static readonly List<TutorialGuiDisabler> Disablers = new List<TutorialGuiDisabler>();

    public GuiType Type;

    private UIWidget _widget;
    private float _shownAlpha = 1f;
    private bool _isHidden;

    public static IEnumerable<TutorialGuiDisabler> TutorialGuiDisablers
    {
        get { return Disablers; }
    }

    /// <summary>
    /// A widget's alpha carries to the widgets below it, so hiding the widget hides the whole part.
    /// </summary>
    public bool IsHidden
    {
        get { return _isHidden; }
        set
        {
            if (value == _isHidden || _widget == null)
            {
                return;
            }

            if (value)
            {
                _shownAlpha = _widget.alpha;
                _widget.alpha = 0f;
            }
            else
            {
                _widget.alpha = _shownAlpha;
            }
            _isHidden = value;
        }
    }

    public static void SetAllHidden(bool hidden)
    {
        foreach (var disabler in Disablers)
        {
            disabler.IsHidden = hidden;
        }
    }

    private void Awake()
    {
        _widget = GetComponent<UIWidget>();
        Disablers.Add(this);
    }

    /// <summary>
    /// A part made while a tutorial already runs starts hidden too.
    /// </summary>
    private void Start()
    {
        if (GameTuturialController.Instance != null && GameTuturialController.Instance.IsRunning)
        {
            IsHidden = true;
        }
    }

    private void OnDestroy()
    {
        Disablers.Remove(this);
    }
}
