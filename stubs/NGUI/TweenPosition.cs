// Stand-in for NGUI's TweenPosition: moves the object's local (or world) position from 'from' to 'to'.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		var value = from * (1f - factor) + to * factor;
		if (worldSpace)
		{
			transform.position = value;
		}
		else
		{
			transform.localPosition = value;
		}
	}
}
