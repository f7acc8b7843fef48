using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using ZentaRia.Utility;

/// <summary>
/// Popup that shows a skill just received, with an effect behind its icon. A tap or the back
/// button plays its closing tweens and closes it.
/// </summary>
public class SkillRecievedDialog : MonoBehaviour
{
    public UI2DSprite IconSprite;
    public GameObject EffectContainer;
    public GameObject EffectPrefab;
    public int HideTweenGroup = 1;
    public float KillTime = 0.8f;

    private GameObject _effect;
    private bool _isHiding;

    public void Init(Sprite iconSprite)
    {
        IconSprite.sprite2D = iconSprite;
        if (EffectPrefab != null)
        {
            _effect = NGUITools.AddChild(EffectContainer, EffectPrefab);
        }
    }

    private void OnEnable()
    {
        Analytics.LogScreen("Skill recieved popup");
    }

    private void Update()
    {
        if (InputHelper.BackButtonDown)
        {
            OnClick();
        }
    }

    [UsedImplicitly]
    private void OnClick()
    {
        if (_isHiding)
        {
            return;
        }

        _isHiding = true;
        ButtonAnalytics.LogClick("Skill recieved popup", "Close");
        foreach (var tweener in GetComponentsInChildren<UITweener>(true))
        {
            if (tweener.tweenGroup == HideTweenGroup)
            {
                tweener.PlayForward();
            }
        }

        if (_effect != null)
        {
            NGUITools.Destroy(_effect);
        }

        StartCoroutine(Hide());
    }

    /// <summary>
    /// The KillTime wait lets the closing tweens play before the popup goes.
    /// </summary>
    private IEnumerator Hide()
    {
        yield return new WaitForSeconds(KillTime);
        if (MainMenuController.Instance != null)
        {
            MainMenuController.Instance.HideDialog(false, null, gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
