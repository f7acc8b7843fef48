// Stand-in for NGUI's UIPlayTween: when its object is clicked (and it is enabled), it plays forward
// the tweens of its group on the target object (its own when unset), and their children's with
// includeChildren.
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup;
	public bool includeChildren;
	public bool resetOnPlay;

	private void OnClick()
	{
		if (!enabled)
		{
			return;
		}
		var target = tweenTarget != null ? tweenTarget : gameObject;
		var tweens = includeChildren ? target.GetComponentsInChildren<UITweener>(true) : target.GetComponents<UITweener>();
		foreach (var tween in tweens)
		{
			if (tween.tweenGroup != tweenGroup)
			{
				continue;
			}
			if (resetOnPlay)
			{
				tween.ResetToBeginning();
			}
			tween.PlayForward();
		}
	}
}
