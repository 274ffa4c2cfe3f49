// Stand-in for the UnityEngine engine API: AudioSource, AudioClip and AudioListener (plain: holds values,
// no sound; a played clip counts as playing for its length in real time, as audio ignores timeScale).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Seconds. Settable here because clips are engine assets that the host describes.</summary>
		public float length { get; set; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool mute;
		public bool loop;

		// Run state is not copied by Instantiate.
		[System.NonSerialized] private bool m_playing;
		[System.NonSerialized] private bool m_paused;
		[System.NonSerialized] private float m_startedAt;
		[System.NonSerialized] private float m_pausedAt;

		public bool isPlaying
		{
			get
			{
				if (!m_playing || m_paused || clip == null)
					return false;
				if (!loop && Time.realtimeSinceStartup - m_startedAt >= clip.length)
					m_playing = false;
				return m_playing;
			}
		}

		/// <summary>Starts the clip from its beginning, or resumes it after Pause.</summary>
		public void Play()
		{
			if (m_playing && m_paused)
				m_startedAt += Time.realtimeSinceStartup - m_pausedAt;
			else
				m_startedAt = Time.realtimeSinceStartup;
			m_playing = clip != null;
			m_paused = false;
		}

		public void Stop()
		{
			m_playing = false;
			m_paused = false;
		}

		public void Pause()
		{
			if (isPlaying) {
				m_paused = true;
				m_pausedAt = Time.realtimeSinceStartup;
			}
		}

		public void PlayOneShot(AudioClip clip) { }
	}
}
