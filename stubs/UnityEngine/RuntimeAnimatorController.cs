// Stand-in for Unity's UnityEngine.RuntimeAnimatorController: a placeholder for an animation state
// machine (nothing is animated). It lists the events of its entry state's clip (a function name at a
// time in seconds), which the Animator playing it sends as Unity sends animation events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		[Serializable]
		internal class ClipEvent
		{
			public float time;
			public string functionName;
		}

		[SerializeField]
		private ClipEvent[] m_Events = new ClipEvent[0];

		protected RuntimeAnimatorController()
		{
		}

		internal bool HasEvents
		{
			get { return m_Events != null && m_Events.Length > 0; }
		}

		// The events from time 'from' (included) to 'to' (excluded), in time order.
		internal IEnumerable<ClipEvent> EventsBetween(float from, float to)
		{
			var due = new List<ClipEvent>();
			foreach (var e in m_Events)
			{
				if (e.time >= from && e.time < to)
				{
					due.Add(e);
				}
			}
			due.Sort((a, b) => a.time.CompareTo(b.time));
			return due;
		}
	}
}
