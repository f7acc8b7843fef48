// Stand-in for Unity's UnityEngine.Animator: animates nothing and has no states, so the parameters
// set on it and the states asked for with Play change nothing; it keeps its settings. From the time it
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

		// The enabled animators whose clip has events.
		private static readonly List<Animator> Playing = new List<Animator>();
		private float _clipTime;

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
		}

		public void SetInteger(int id, int value)
		{
		}

		public void SetFloat(int id, float value)
		{
		}

		public void SetTrigger(string name)
		{
		}

		public void SetTrigger(int id)
		{
		}

		public void ResetTrigger(string name)
		{
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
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
		}
	}
}
