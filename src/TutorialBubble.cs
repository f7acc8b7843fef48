using UnityEngine;

/// <summary>
/// Speech bubble of a tutorial step. Its arrow points at what the step is about; given a scene
/// object, the bubble follows that object's place on the screen.
/// </summary>
public class TutorialBubble : MonoBehaviour
{
    public enum ArrowOrientation
    {
        Top,
        Bottom,
        Left,
        Right,
        None
    }

    public UILabel MessageLabel;
    public GameObject TopArrow;
    public GameObject BottomArrow;
    public GameObject LeftArrow;
    public GameObject RightArrow;

    /// <summary>
    /// GUI offset of the bubble from the followed object's screen point, so the arrow tip rests on
    /// the object.
    /// </summary>
    public Vector3 FollowOffset = new Vector3(0f, 150f, 0f);

    private ArrowOrientation _currentArrowOrientation = ArrowOrientation.None;
    private Transform _sceneObject;

    /// <summary>
    /// Shows the arrow on that side of the bubble; None shows no arrow.
    /// </summary>
    public ArrowOrientation CurrentArrowOrientation
    {
        get { return _currentArrowOrientation; }
        set
        {
            _currentArrowOrientation = value;
            NGUITools.SetActive(TopArrow, value == ArrowOrientation.Top);
            NGUITools.SetActive(BottomArrow, value == ArrowOrientation.Bottom);
            NGUITools.SetActive(LeftArrow, value == ArrowOrientation.Left);
            NGUITools.SetActive(RightArrow, value == ArrowOrientation.Right);
        }
    }

    public void SetParent(Transform sceneObject)
    {
        _sceneObject = sceneObject;
        UpdatePosition();
    }

    public void SetMessage(string textKey)
    {
        MessageLabel.text = Localization.Get(textKey);
    }

    private void LateUpdate()
    {
        UpdatePosition();
    }

    /// <summary>
    /// Screen coordinates are taken from the screen centre and scaled into GUI units, as the hit
    /// hints do. A destroyed object leaves the bubble where it last was.
    /// </summary>
    private void UpdatePosition()
    {
        if (_sceneObject == null || CombatCamera.Instance == null || CombatSceneGuiMap.Instance == null)
        {
            return;
        }

        var worldCamera = CombatCamera.Instance.GetComponent<Camera>();
        if (worldCamera == null)
        {
            return;
        }

        var screenPosition = worldCamera.WorldToScreenPoint(_sceneObject.position);
        var scale = CombatSceneGuiMap.Instance.UnityScale;
        transform.localPosition = new Vector3(scale * (screenPosition.x - Screen.width / 2f),
                                              scale * (screenPosition.y - Screen.height / 2f), 0f) + FollowOffset;
    }
}
