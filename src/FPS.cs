using UnityEngine;

/// <summary>
/// Frame rate counter for the debug menu. Toggle shows or hides it; the counter object is made on
/// first show and kept across scene loads. Frames are measured in real time, so slow motion and
/// pause do not change the figure.
/// </summary>
public class FPS : MonoBehaviour
{
	/// <summary>
	/// Seconds of frames averaged into each shown figure.
	/// </summary>
	private const float SAMPLE_TIME = 0.5f;

	private static FPS m_instance = null;
	private static bool m_visible = false;

	private static float m_sampleStart = 0.0f;
	private static int m_sampleFrames = 0;
	private static float m_fps = 0.0f;

	private static float m_levelStart = 0.0f;
	private static int m_levelFrames = 0;
	private static float m_minFps = 0.0f;

	public static void Toggle()
	{
		m_visible = !m_visible;

		if (m_visible && m_instance == null)
		{
			GameObject counter = new GameObject("FPSCounter");
			DontDestroyOnLoad(counter);
			m_instance = counter.AddComponent<FPS>();
			Reset(true);
		}
	}

	/// <summary>
	/// Starts a new sample. With resetAverage the level average and the lowest figure start over
	/// too, as at the end of each level.
	/// </summary>
	public static void Reset(bool resetAverage)
	{
		m_sampleStart = Time.realtimeSinceStartup;
		m_sampleFrames = 0;

		if (resetAverage)
		{
			m_levelStart = Time.realtimeSinceStartup;
			m_levelFrames = 0;
			m_minFps = 0.0f;
			m_fps = 0.0f;
		}
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		m_sampleFrames++;
		m_levelFrames++;

		float elapsed = now - m_sampleStart;
		if (elapsed >= SAMPLE_TIME)
		{
			m_fps = m_sampleFrames / elapsed;
			if (m_minFps <= 0.0f || m_fps < m_minFps)
			{
				m_minFps = m_fps;
			}
			m_sampleStart = now;
			m_sampleFrames = 0;
		}
	}

	void OnGUI()
	{
		if (!m_visible)
		{
			return;
		}

		float levelTime = Time.realtimeSinceStartup - m_levelStart;
		float average = (levelTime > 0.0f) ? m_levelFrames / levelTime : 0.0f;

		GUI.Label(new Rect(10, 10, 300, 25), string.Format("FPS {0:0.0}  avg {1:0.0}  min {2:0.0}", m_fps, average, m_minFps));
	}
}
