using UnityEngine;

/// <summary>
/// Scales the scenery between its placed scale and m_scaledUp. CameraSystem calls Interp(true)
/// when the opening tour starts and Interp(false) when the camera has returned to the plan view.
/// </summary>
public class DoScaling : MonoBehaviour
{
	public Vector3 m_scaledUp = Vector3.one;

	private Vector3 m_baseScale;
	private Vector3 m_fromScale;
	private Vector3 m_toScale;
	private float m_duration = 0.0f;
	private float m_time = 0.0f;

	void Awake()
	{
		m_baseScale = transform.localScale;
	}

	/// <summary>
	/// Starts from the current scale, so a call made halfway through another turns back smoothly.
	/// </summary>
	public void Interp(bool scaleUp, float duration)
	{
		m_fromScale = transform.localScale;
		m_toScale = scaleUp ? m_scaledUp : m_baseScale;
		m_duration = duration;
		m_time = 0.0f;
	}

	void Update()
	{
		if (m_time >= m_duration)
		{
			return;
		}

		m_time += Time.deltaTime;
		transform.localScale = Vector3.Lerp(m_fromScale, m_toScale, m_time / m_duration);
	}
}
