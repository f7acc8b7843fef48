using UnityEngine;

/// <summary>
/// Guides the new skill into a slot in the skill selector: one hint points at the skill until the
/// player starts dragging or presses it, another points at the slots until the skill sits in one.
/// A drag that ends outside the slots brings the first hint back. Once the skill is equipped the
/// tutorial closes.
/// </summary>
public class SkillTutorialDialog : MonoBehaviour
{
    public GameObject DragHint;
    public GameObject DropHint;

    private UIDraggedSkillIcon _skillIcon;
    private bool _isTapped;
    private bool _wasDragged;

    /// <summary>
    /// The icon of the skill to equip; the drag hint is moved onto it.
    /// </summary>
    public UIDraggedSkillIcon SkillIcon
    {
        set
        {
            _skillIcon = value;
            if (value != null && DragHint != null)
            {
                DragHint.transform.position = value.transform.position;
            }
        }
    }

    public void OnDragSkillTap()
    {
        _isTapped = true;
        ShowHints();
    }

    private void OnEnable()
    {
        _isTapped = false;
        _wasDragged = false;
        ShowHints();
    }

    private void Update()
    {
        if (_skillIcon == null)
        {
            return;
        }

        if (UIDraggedSkillIcon.SelectedSkills.Contains(_skillIcon))
        {
            _skillIcon.DragStartEvent -= OnDragSkillTap;
            _skillIcon.PressEvent -= OnDragSkillTap;
            gameObject.SetActive(false);
            return;
        }

        if (UIDraggedSkillIcon.CurrentlyDraggedSkillIcon == _skillIcon)
        {
            _wasDragged = true;
        }
        else if (_wasDragged)
        {
            // The drag ended away from the slots.
            _wasDragged = false;
            _isTapped = false;
            ShowHints();
        }
    }

    private void ShowHints()
    {
        NGUITools.SetActive(DragHint, !_isTapped);
        NGUITools.SetActive(DropHint, _isTapped);
    }
}
