// Stand-in for Unity's UnityEngine.AnimationCurve: keys joined by cubic Hermite segments built from
// their tangents, with Unity's wrap modes outside the keys.
using System;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	/// <summary>
	/// Unity's class carries no Json.NET attributes; here they save the curve only through its
	/// public keys and wrap modes.
	/// </summary>
	[Serializable, JsonObject(MemberSerialization.OptIn)]
	public class AnimationCurve
	{
		[SerializeField] private Keyframe[] _keys;
		[SerializeField] private WrapMode _preWrapMode = WrapMode.ClampForever;
		[SerializeField] private WrapMode _postWrapMode = WrapMode.ClampForever;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public AnimationCurve()
		{
			_keys = new Keyframe[0];
		}

		// A copy of the keys, in time order; setting replaces them all.
		[JsonProperty]
		public Keyframe[] keys
		{
			get { return (Keyframe[])Keys.Clone(); }
			set { _keys = value == null ? new Keyframe[0] : value.OrderBy(k => k.time).ToArray(); }
		}

		public int length { get { return Keys.Length; } }

		[JsonProperty]
		public WrapMode preWrapMode
		{
			get { return _preWrapMode; }
			set { _preWrapMode = value; }
		}

		[JsonProperty]
		public WrapMode postWrapMode
		{
			get { return _postWrapMode; }
			set { _postWrapMode = value; }
		}

		// A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(
				new Keyframe(timeStart, valueStart, 0f, tangent),
				new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		private Keyframe[] Keys
		{
			get { return _keys ?? (_keys = new Keyframe[0]); }
		}

		public float Evaluate(float time)
		{
			Keyframe[] keys = Keys;
			int count = keys.Length;
			if (count == 0)
				return 0f;
			if (count == 1)
				return keys[0].value;

			float start = keys[0].time;
			float end = keys[count - 1].time;
			float span = end - start;
			if (time < start)
			{
				if (!Wrap(preWrapMode, span))
					return keys[0].value;
				time = WrapTime(preWrapMode, time - start, span) + start;
			}
			else if (time > end)
			{
				if (!Wrap(postWrapMode, span))
					return keys[count - 1].value;
				time = WrapTime(postWrapMode, time - start, span) + start;
			}

			int i = 0;
			while (i < count - 2 && time > keys[i + 1].time)
				i++;
			return Hermite(keys[i], keys[i + 1], time);
		}

		private static bool Wrap(WrapMode mode, float span)
		{
			return span > 0f && (mode == WrapMode.Loop || mode == WrapMode.PingPong);
		}

		private static float WrapTime(WrapMode mode, float t, float span)
		{
			return mode == WrapMode.Loop ? Mathf.Repeat(t, span) : Mathf.PingPong(t, span);
		}

		/// <summary>
		/// Only the keys' times, values and tangents shape a segment: key weights are ignored here,
		/// while Unity bends weighted keys by their weights.
		/// </summary>
		private static float Hermite(Keyframe k0, Keyframe k1, float time)
		{
			float dt = k1.time - k0.time;
			if (dt <= 0f)
				return k1.value;
			// An infinite tangent makes a step: the value holds until the next key.
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return k0.value;
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float m0 = k0.outTangent * dt;
			float m1 = k1.inTangent * dt;
			return (2f * t3 - 3f * t2 + 1f) * k0.value
				+ (t3 - 2f * t2 + t) * m0
				+ (-2f * t3 + 3f * t2) * k1.value
				+ (t3 - t2) * m1;
		}
	}
}
