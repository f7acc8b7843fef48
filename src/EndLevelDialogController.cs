using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// The dialog at the end of a level. While the score counts up its buttons stay hidden and a tap
/// skips to the final score; once the score is complete the buttons show.
/// </summary>
public class EndLevelDialogController : MonoBehaviour
{
    public GameObject ButtonsContainer;

    private bool _isScoreComplete;

    public static EndLevelDialogController Instance { get; private set; }

    /// <summary>
    /// Set by the score counter every frame once it has reached the score.
    /// </summary>
    public bool IsScoreComplete
    {
        set
        {
            if (value == _isScoreComplete)
            {
                return;
            }

            _isScoreComplete = value;
            NGUITools.SetActive(ButtonsContainer, value);
        }
    }

    private void Awake()
    {
        Instance = this;
        NGUITools.SetActive(ButtonsContainer, false);
    }

    /// <summary>
    /// A dialog without a score counter has nothing to wait for.
    /// </summary>
    private void Start()
    {
        if (UIIncreasingNumber.Instance == null)
        {
            IsScoreComplete = true;
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    [UsedImplicitly]
    private void OnClick()
    {
        if (!_isScoreComplete && UIIncreasingNumber.Instance != null)
        {
            UIIncreasingNumber.Instance.IsComplete = true;
        }
    }
}
