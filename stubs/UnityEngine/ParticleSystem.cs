// Stand-in for the UnityEngine engine API: ParticleSystem (plain: holds its state and the particles set
// on it, simulates nothing; plays on awake, looping unless the host sets loop false with a duration).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Color32 color;
		}

		public Color startColor = Color.white;
		public bool loop = true;
		public float duration = 5f;

		// Run state is not copied by Instantiate: a copy starts playing when it is made.
		[System.NonSerialized] private bool m_playing = true;
		[System.NonSerialized] private bool m_paused;
		[System.NonSerialized] private float m_elapsed;
		[System.NonSerialized] private float m_resumedAt = Time.time;
		[System.NonSerialized] private Particle[] m_particles = new Particle[0];

		private float Elapsed() { return m_playing && !m_paused ? m_elapsed + Time.time - m_resumedAt : m_elapsed; }

		public float time
		{
			get { return loop && duration > 0f ? Elapsed() % duration : System.Math.Min(Elapsed(), duration); }
			set
			{
				m_elapsed = value;
				m_resumedAt = Time.time;
			}
		}

		public bool isPaused { get { return m_paused; } }

		public bool isPlaying
		{
			get
			{
				if (m_playing && !m_paused && !loop && Elapsed() >= duration)
					Stop();
				return m_playing && !m_paused;
			}
		}

		public void Play()
		{
			if (!isPlaying && !m_paused)
				m_elapsed = 0f;
			m_playing = true;
			m_paused = false;
			m_resumedAt = Time.time;
		}

		public void Pause()
		{
			if (!isPlaying)
				return;
			m_elapsed = Elapsed();
			m_paused = true;
		}

		public void Stop()
		{
			m_playing = false;
			m_paused = false;
			m_elapsed = 0f;
		}

		public void Clear() { m_particles = new Particle[0]; }

		public int GetParticles(Particle[] particles)
		{
			int count = System.Math.Min(particles.Length, m_particles.Length);
			System.Array.Copy(m_particles, particles, count);
			return count;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			m_particles = new Particle[System.Math.Max(0, System.Math.Min(size, particles.Length))];
			System.Array.Copy(particles, m_particles, m_particles.Length);
		}
	}
}
