/*
 * Base timeline event with a per-instance Guid, a spawn time, and virtual size and colour values
 * that subclasses may override.
 */
using System;
using UnityEngine;

[Serializable]
public class TimelineEvent
{
    public readonly Guid Id = Guid.NewGuid();
    public float SpawnTime;

    protected TimelineEvent()
    {        
    }

    public TimelineEvent(TimelineEvent other)
    {
        // Only SpawnTime is copied, so a copy made here or by Clone gets its own new Id.
        SpawnTime = other.SpawnTime;
    }

	public virtual float TimelineWidth 
	{
		get
		{
			return 50f;
		}
	}

	public virtual float TimelineHeight
	{
		get
		{
			return 50f;
		}
	}

	public virtual float TimelineSelectedWidth 
	{
		get
		{
			return 52f;
		}
	}

	public virtual float TimelineSelectedHeight
	{
		get
		{
			return 52f;
		}
	}

	public virtual Color Color 
	{
		get
		{
			return Color.white;
		}
	}

	public virtual TimelineEvent Clone()
	{
		return new TimelineEvent( this );
	}
}
