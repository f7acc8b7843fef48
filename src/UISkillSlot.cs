/*
 * Drives one skill slot's visuals: whether it is open, its highlight and its activation circle.
 * SetOpened stores the open flag, enables the collider and shows or animates the open button.
 * IsActivated swaps the circle sprite and replays the activation tweens. The drag handlers enlarge
 * the highlight while an opened dragged icon hovers over the slot.
 */
using UnityEngine;

public class UISkillSlot : MonoBehaviour
{
    public GameObject SmallHighlight;
    public GameObject BigHighlight;

    public GameObject OpenButton;
    
    public UI2DSprite ActivationCircle;
    public Sprite ActivatedSprite;
    public Sprite InactiveSprite;

    [SerializeField]
    private bool _isOpened;

    /// <summary>
    /// Tween group ids keep the open-button tweens apart from the activation tweens among the child
    /// UITweeners.
    /// </summary>
    private const int OpenedTweenGroup = 1;
    private const int ActivationTweenGroup = 2;

    public bool IsOpened
    {
        get { return _isOpened; }
    }

    public bool IsHighlighted
    {
        set
        {
            // A closed slot never shows the small highlight, even when asked to.
            NGUITools.SetActive(SmallHighlight, value && IsOpened);
        }
    }

    public bool IsActivated
    {
        // Activation has no separate flag; it is read back from whichever sprite the circle
        // currently shows.
        get { return ActivationCircle.sprite2D == ActivatedSprite; }
        set
        {
            var oldIsActivated = IsActivated;

            ActivationCircle.sprite2D = value ? ActivatedSprite : InactiveSprite;

            // Tweens replay only on an inactive-to-active change, so setting true twice does not
            // restart them.
            if (!oldIsActivated && IsActivated)
            {
                var tweeners = GetComponentsInChildren<UITweener>();
                foreach (var uiTweener in tweeners)
                {
                    if (uiTweener.tweenGroup == ActivationTweenGroup)
                    {
                        uiTweener.ResetToBeginning();
                        uiTweener.PlayForward();
                    }
                }
            }
        }
    }

    private void OnDragOver()
    {
        // Only an opened dragged icon swaps the small highlight for the big one; OnDragOut
        // reverses the swap.
        if (UIDraggedSkillIcon.CurrentlyDraggedSkillIcon == null || !UIDraggedSkillIcon.CurrentlyDraggedSkillIcon.IsOpened)
        {
            return;
        }

        NGUITools.SetActive(SmallHighlight, false);
        NGUITools.SetActive(BigHighlight, true);
    }

    private void OnDragOut()
    {
        if (UIDraggedSkillIcon.CurrentlyDraggedSkillIcon == null || !UIDraggedSkillIcon.CurrentlyDraggedSkillIcon.IsOpened)
        {
            return;
        }

        NGUITools.SetActive(SmallHighlight, true);
        NGUITools.SetActive(BigHighlight, false);
    }

    public void SetOpened(bool isOpened, bool isChanged)
    {
        _isOpened = isOpened;

        // A closed slot's collider is off, so it receives no drag or click events.
        GetComponent<Collider>().enabled = isOpened;

        // With isChanged false the button is simply shown or hidden; with true its open tweens
        // play, and OnOpenButtonTweenEnded hides it once called.
        if (OpenButton != null && !isChanged)
        {
            NGUITools.SetActive(OpenButton, !isOpened);
        }
        else if (OpenButton != null && isChanged)
        {
            // Passing true also finds tweens on inactive children.
            var tweeners = OpenButton.GetComponentsInChildren<UITweener>(true);
            foreach (var uiTweener in tweeners)
            {
                if (uiTweener.tweenGroup == OpenedTweenGroup)
                {
                    uiTweener.PlayForward();
                }
            }
        }

        NGUITools.SetActive(ActivationCircle.gameObject, isOpened);
    }

    public void OnOpenButtonTweenEnded() 
    {
        if (OpenButton != null)
            NGUITools.SetActive(OpenButton, false);
    }
}
