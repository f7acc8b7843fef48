using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Задерживает анимацию и запускает её
/// </summary>
public class UITweenerDelay : MonoBehaviour
{
    public int TweenGroup;
    IEnumerator Start()
    {
        // The list is taken once, so tweens added later are not started.
        var tweeners = GetComponentsInChildren<UITweener>(true).Where(t => t.tweenGroup == TweenGroup).ToList();
        foreach (var tween in tweeners)
        {
            tween.PlayForward();
        }
        // Ждём, пока твины выполнят первый update. Они должны будут включиться, если они под
        // отключёнными gameobj'ами, но нам нужно, чтобы они приняли в себя forward, потом
        // выключились, и после этого включились, так что мы тусуем кадры как тузы.
        yield return null;
        yield return null;
        yield return new WaitForSeconds(0.1f);

        // Запускаем все твины
        foreach(var tween in tweeners)
        {
            // Re-enabling is needed because the tweens may have switched themselves off after
            // taking the forward direction.
            tween.enabled = true;
            tween.PlayForward();
        }
    }
}
