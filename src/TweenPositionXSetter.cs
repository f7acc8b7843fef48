/*
 * Pins the sibling TweenPosition's start and end x to the object's current local x.
 */
using UnityEngine;

public class TweenPositionXSetter : MonoBehaviour
{
	private void Start ()
	{
		TweenPosition result = GetComponent<TweenPosition>();
		result.from.x = result.to.x = transform.localPosition.x;
	}
}
