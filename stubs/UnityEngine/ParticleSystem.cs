// Stand-in for Unity's UnityEngine.ParticleSystem (the legacy property API) and its Particle struct:
// keeps its settings; Emit adds particles that GetParticles/SetParticles read and write. Particles age
// with scaled time times playbackSpeed and die when their remaining lifetime runs out; nothing is
// drawn and nothing is emitted on its own.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public float remainingLifetime { get; set; }
		}

		[SerializeField]
		private float m_Duration = 5f;
		[SerializeField]
		private Color m_StartColor = Color.white;
		[SerializeField]
		private float m_StartLifetime = 5f;
		[SerializeField]
		private float m_PlaybackSpeed = 1f;
		[SerializeField]
		private bool m_EnableEmission = true;

		private readonly List<Particle> _particles = new List<Particle>();
		private float _simulatedUntil;

		public float duration
		{
			get { return m_Duration; }
		}

		public Color startColor
		{
			get { return m_StartColor; }
			set { m_StartColor = value; }
		}

		public float startLifetime
		{
			get { return m_StartLifetime; }
			set { m_StartLifetime = value; }
		}

		public float playbackSpeed
		{
			get { return m_PlaybackSpeed; }
			set { m_PlaybackSpeed = value; }
		}

		public bool enableEmission
		{
			get { return m_EnableEmission; }
			set { m_EnableEmission = value; }
		}

		public int particleCount
		{
			get
			{
				Simulate();
				return _particles.Count;
			}
		}

		// Ages the live particles up to now.
		private void Simulate()
		{
			float elapsed = (Time.time - _simulatedUntil) * m_PlaybackSpeed;
			_simulatedUntil = Time.time;
			for (int i = _particles.Count - 1; i >= 0; i--)
			{
				var p = _particles[i];
				p.remainingLifetime -= elapsed;
				if (p.remainingLifetime <= 0f)
				{
					_particles.RemoveAt(i);
				}
				else
				{
					_particles[i] = p;
				}
			}
		}

		public void Emit(int count)
		{
			Simulate();
			for (int i = 0; i < count; i++)
			{
				_particles.Add(new Particle { remainingLifetime = m_StartLifetime });
			}
		}

		public int GetParticles(Particle[] particles)
		{
			Simulate();
			int count = Mathf.Min(particles.Length, _particles.Count);
			_particles.CopyTo(0, particles, 0, count);
			return count;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			Simulate();
			_particles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++)
			{
				if (particles[i].remainingLifetime > 0f)
				{
					_particles.Add(particles[i]);
				}
			}
		}
	}
}
