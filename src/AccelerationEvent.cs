/*
 * Timeline event that carries a speed factor and a warp factor. On the timeline it is drawn as a
 * fixed yellow box, 20 wide and 180 tall, which grows by 2 in each direction when selected. Clone
 * goes through the copy constructor, so both factors carry over.
 */
using UnityEngine;

[System.Serializable]
public class AccelerationEvent : TimelineEvent
{
	public float SpeedFactor = 1.0f;
	public float WarpFactor = 1.0f;
	
	public AccelerationEvent()
	{
	}
	
	public AccelerationEvent(AccelerationEvent other) : base(other)
	{
		SpeedFactor = other.SpeedFactor;
		WarpFactor = other.WarpFactor;
	}
	
	public override float TimelineWidth
	{
		get
		{
			return 20;
		}
	}
	
	public override float TimelineHeight
	{
		get
		{
			return 180;
		}
	}
	
	public override float TimelineSelectedWidth
	{
		get
		{
			return TimelineWidth + 2;
		}
	}
	
	public override float TimelineSelectedHeight
	{
		get
		{
			return TimelineHeight + 2;
		}
	}
	
	public override Color Color
	{
		get
		{
			return Color.yellow;
		}
	}
	
	public override TimelineEvent Clone()
	{
		return new AccelerationEvent(this);
	}
}
