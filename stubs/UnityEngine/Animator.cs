// Stand-in for Unity's UnityEngine.Animator: animates nothing and has no states; it records the
// parameters set on it (readable with GetInteger/GetFloat/GetBool; a trigger reads true until reset),
// the state last asked for with Play, and its settings. Rebind resets the parameters. From the time it
// is enabled it plays its controller's entry clip: each frame after Update the clip moves on by the
// frame's time at the animator's speed, and the clip's events that are passed are sent to the scripts
// on its object, as Unity's animation events are.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		[SerializeField]
		private RuntimeAnimatorController m_Controller;
		[SerializeField]
		private Avatar m_Avatar;
		[SerializeField]
		private AnimatorCullingMode m_CullingMode;

		private readonly Dictionary<int, int> _integers = new Dictionary<int, int>();
		private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
		private readonly HashSet<int> _triggers = new HashSet<int>();

		// The enabled animators whose clip has events.
		private static readonly List<Animator> Playing = new List<Animator>();
		private float _clipTime;

		// The state Play last asked for (hash of its name), with its layer and normalized time.
		internal int playedStateHash;
		internal int playedLayer;
		internal float playedNormalizedTime;

		public float speed { get; set; } = 1f;
		public float playbackTime { get; set; }
		public bool logWarnings { get; set; } = true;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set { m_Controller = value; }
		}

		public Avatar avatar
		{
			get { return m_Avatar; }
			set { m_Avatar = value; }
		}

		public AnimatorCullingMode cullingMode
		{
			get { return m_CullingMode; }
			set { m_CullingMode = value; }
		}

		public static int StringToHash(string name)
		{
			return Crc32.OfName(name);
		}

		public void SetInteger(string name, int value)
		{
			SetInteger(StringToHash(name), value);
		}

		public void SetInteger(int id, int value)
		{
			_integers[id] = value;
		}

		public int GetInteger(string name)
		{
			return GetInteger(StringToHash(name));
		}

		public int GetInteger(int id)
		{
			int value;
			return _integers.TryGetValue(id, out value) ? value : 0;
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(StringToHash(name), value);
		}

		public void SetFloat(int id, float value)
		{
			_floats[id] = value;
		}

		public float GetFloat(string name)
		{
			return GetFloat(StringToHash(name));
		}

		public float GetFloat(int id)
		{
			float value;
			return _floats.TryGetValue(id, out value) ? value : 0f;
		}

		public void SetTrigger(string name)
		{
			SetTrigger(StringToHash(name));
		}

		public void SetTrigger(int id)
		{
			_triggers.Add(id);
		}

		public void ResetTrigger(string name)
		{
			ResetTrigger(StringToHash(name));
		}

		public void ResetTrigger(int id)
		{
			_triggers.Remove(id);
		}

		// A trigger reads as a bool: set until reset (no state machine consumes it here).
		public bool GetBool(string name)
		{
			return GetBool(StringToHash(name));
		}

		public bool GetBool(int id)
		{
			return _triggers.Contains(id);
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			playedStateHash = StringToHash(stateName);
			playedLayer = layer;
			playedNormalizedTime = normalizedTime;
		}

		private void OnEnable()
		{
			_clipTime = 0f;
			if (m_Controller != null && m_Controller.HasEvents && !Playing.Contains(this))
			{
				Playing.Add(this);
			}
		}

		private void OnDisable()
		{
			Playing.Remove(this);
		}

		// Called by the engine loop once a frame, after Update.
		internal static void Advance(float deltaTime)
		{
			foreach (var animator in Playing.ToArray())
			{
				if (animator.destroyed || !animator.isActiveAndEnabled || animator.m_Controller == null)
				{
					continue;
				}
				float from = animator._clipTime;
				animator._clipTime += deltaTime * animator.speed;
				foreach (var clipEvent in animator.m_Controller.EventsBetween(from, animator._clipTime))
				{
					foreach (var script in animator.gameObject.GetComponents<MonoBehaviour>())
					{
						if (animator.isActiveAndEnabled && Lifecycle.HasMessage(script, clipEvent.functionName))
						{
							Lifecycle.Send(script, clipEvent.functionName);
						}
					}
				}
			}
		}

		public void Rebind()
		{
			_integers.Clear();
			_floats.Clear();
			_triggers.Clear();
			playedStateHash = 0;
		}
	}
}
