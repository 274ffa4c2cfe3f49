using UnityEngine;

/// <summary>
/// Plays one full-screen ScreenEffect at a time on GameManager. An effect shows the overlay object
/// named by its effectName (looked for under this object, then under the GUI camera, then in the
/// scene), drives its alpha, texture scroll, flashing and animations, and hides it when the effect
/// ends. A new effect replaces the one playing. Timers run in real time, so slow motion does not
/// stretch an effect and a paused game holds it.
/// </summary>
public class ScreenEffectManager : MonoBehaviour
{
	/// <summary>
	/// For distance effects: at m_nearDistance or closer the overlay has the effect's endAlpha, at
	/// m_farDistance or further its startAlpha.
	/// </summary>
	public float m_nearDistance = 2.0f;
	public float m_farDistance = 20.0f;

	/// <summary>
	/// Seconds an effect without an end animation takes to fade out when stopped gently.
	/// </summary>
	public float m_stopFadeTime = 0.25f;

	private const int DEFAULT_FLASH_FRAMES = 4;

	private ScreenEffect m_effect = null;
	private GameObject m_distanceFrom = null;
	private GameObject m_distanceTo = null;
	private bool m_chained = false;
	private float m_duration = 0.0f;

	private float m_alpha = 1.0f;
	private float m_stopAlpha = 1.0f;
	private float m_stopTime = 0.0f;
	private int m_frame = 0;

	public void PlayScreenEffect(ScreenEffect effect)
	{
		if (effect == null)
		{
			return;
		}

		// The effect playing ends at once; only one overlay is shown at a time.
		Finish();

		m_effect = effect;
		m_effect.timer = 0.0f;
		m_effect.stopping = false;
		m_chained = false;
		m_frame = 0;
		m_distanceFrom = null;
		m_distanceTo = null;

		m_effect.targetPlane = FindPlane(m_effect.effectName);

		// An animation effect without a set length lasts as long as its start clip.
		m_duration = m_effect.duration;
		if (m_duration <= 0.0f && m_effect.startAnim != null && IsAnimationType(m_effect.effectType))
		{
			m_duration = m_effect.startAnim.length;
		}

		if (m_effect.targetPlane != null)
		{
			m_effect.targetPlane.SetActive(true);
			PlayClip(m_effect.targetPlane, m_effect.startAnim);
		}

		m_alpha = CurrentAlpha();
		ApplyAlpha(m_alpha);
	}

	/// <summary>
	/// Shows effectName with an alpha that follows the distance between two objects, as a cop
	/// closes in on a robber. flashFrames is how many frames the flashing overlay stays on and off
	/// (0 takes a default). A repeated call for the same overlay and objects leaves it running.
	/// </summary>
	public void StartAlphaEffectDistanceBased(string effectName, GameObject from, GameObject to, int flashFrames, bool flashing)
	{
		ScreenEffect.EffectType type = flashing ? ScreenEffect.EffectType.ALPHA_DISTANCE_FLASHING : ScreenEffect.EffectType.ALPHA_DISTANCE;

		if (m_effect != null && !m_effect.stopping && m_effect.effectType == type && m_effect.effectName == effectName
		    && m_distanceFrom == from && m_distanceTo == to)
		{
			return;
		}

		ScreenEffect effect = new ScreenEffect();
		effect.effectType = type;
		effect.effectName = effectName;
		effect.binaryFrames = flashFrames;
		effect.startAlpha = 0.0f;
		effect.endAlpha = 1.0f;

		PlayScreenEffect(effect);
		m_distanceFrom = from;
		m_distanceTo = to;

		m_alpha = CurrentAlpha();
		ApplyAlpha(m_alpha);
	}

	/// <summary>
	/// immediately hides the overlay now; otherwise the end animation plays (or the overlay fades)
	/// and the effect ends after it. Nothing happens when no effect is playing.
	/// </summary>
	public void StopEffect(bool immediately)
	{
		if (m_effect == null)
		{
			return;
		}

		if (immediately)
		{
			Finish();
			return;
		}

		if (m_effect.stopping)
		{
			return;
		}

		m_effect.stopping = true;
		m_stopAlpha = m_alpha;

		if (m_effect.targetPlane != null && m_effect.endAnim != null && m_effect.targetPlane.animation != null)
		{
			PlayClip(m_effect.targetPlane, m_effect.endAnim);
			m_stopTime = m_effect.endAnim.length;
		}
		else
		{
			m_stopTime = m_stopFadeTime;
		}
		m_effect.timer = 0.0f;
	}

	void Update()
	{
		if (m_effect == null)
		{
			return;
		}

		float dt = TimeExtensions.GetRealDeltaTime();
		m_effect.timer += dt;
		m_frame++;

		if (m_effect.stopping)
		{
			float t = (m_stopTime > 0.0f) ? Mathf.Clamp(m_effect.timer / m_stopTime, 0.0f, 1.0f) : 1.0f;
			if (m_effect.endAnim == null)
			{
				ApplyAlpha(Mathf.Lerp(m_stopAlpha, 0.0f, t));
			}
			if (t >= 1.0f)
			{
				Finish();
			}
			return;
		}

		// A distance effect ends with either of its objects.
		if (IsDistanceType(m_effect.effectType) && (m_distanceFrom == null || m_distanceTo == null))
		{
			StopEffect(false);
			return;
		}

		m_alpha = CurrentAlpha();
		ApplyAlpha(m_alpha);
		ApplyFlashing();

		if (m_effect.targetPlane != null && m_effect.alphaMaskSpeed.sqrMagnitude > 0.0f)
		{
			Material mat = m_effect.targetPlane.renderer != null ? m_effect.targetPlane.renderer.material : null;
			if (mat != null)
			{
				mat.mainTextureOffset = mat.mainTextureOffset + m_effect.alphaMaskSpeed * dt;
			}
		}

		// The chained effect starts at nextStartTime into this one, or when this one ends.
		if (!m_chained && m_effect.nextEffectName != "")
		{
			float chainTime = (m_effect.nextStartTime > 0.0f) ? m_effect.nextStartTime : m_duration;
			if (chainTime > 0.0f && m_effect.timer >= chainTime)
			{
				m_chained = true;
				PlayScreenEffect(m_effect.GetNextEffect());
				return;
			}
		}

		// A duration of 0 runs until StopEffect.
		if (m_duration > 0.0f && m_effect.timer >= m_duration)
		{
			StopEffect(false);
		}
	}

	float CurrentAlpha()
	{
		if (IsDistanceType(m_effect.effectType))
		{
			if (m_distanceFrom == null || m_distanceTo == null)
			{
				return m_effect.startAlpha;
			}
			float distance = Vector3.Distance(m_distanceFrom.transform.position, m_distanceTo.transform.position);
			float range = Mathf.Max(0.01f, m_farDistance - m_nearDistance);
			float closeness = 1.0f - Mathf.Clamp((distance - m_nearDistance) / range, 0.0f, 1.0f);
			return Mathf.Lerp(m_effect.startAlpha, m_effect.endAlpha, closeness);
		}

		if (m_duration <= 0.0f)
		{
			return m_effect.startAlpha;
		}
		return Mathf.Lerp(m_effect.startAlpha, m_effect.endAlpha, m_effect.timer / m_duration);
	}

	/// <summary>
	/// Binary and flashing overlays switch on and off every binaryFrames frames.
	/// </summary>
	void ApplyFlashing()
	{
		if (m_effect.targetPlane == null)
		{
			return;
		}
		if (m_effect.effectType != ScreenEffect.EffectType.BINARY && m_effect.effectType != ScreenEffect.EffectType.ALPHA_DISTANCE_FLASHING)
		{
			return;
		}

		int frames = (m_effect.binaryFrames > 0) ? m_effect.binaryFrames : DEFAULT_FLASH_FRAMES;
		bool on = ((m_frame / frames) % 2) == 0;
		if (m_effect.targetPlane.renderer != null)
		{
			m_effect.targetPlane.renderer.enabled = on;
		}
	}

	void ApplyAlpha(float alpha)
	{
		if (m_effect.targetPlane == null || m_effect.targetPlane.renderer == null)
		{
			return;
		}
		Material mat = m_effect.targetPlane.renderer.material;
		if (mat != null)
		{
			Color c = mat.color;
			c.a = alpha;
			mat.color = c;
		}
	}

	/// <summary>
	/// Hides the overlay and clears the effect's runtime state.
	/// </summary>
	void Finish()
	{
		if (m_effect == null)
		{
			return;
		}

		GameObject plane = m_effect.targetPlane;
		if (plane != null)
		{
			if (plane.renderer != null)
			{
				plane.renderer.enabled = true;
			}
			if (plane.animation != null)
			{
				plane.animation.Stop();
			}
			plane.SetActive(false);
		}

		m_effect.timer = 0.0f;
		m_effect.stopping = false;
		m_effect.targetPlane = null;
		m_effect = null;
		m_distanceFrom = null;
		m_distanceTo = null;
	}

	GameObject FindPlane(string effectName)
	{
		if (string.IsNullOrEmpty(effectName))
		{
			return null;
		}

		// Overlays usually wait hidden, so hidden children are searched too.
		Transform found = FindChildRecursive(transform, effectName);
		if (found == null)
		{
			GameObject guiCamera = GameObject.Find("GUICamera");
			if (guiCamera != null)
			{
				found = FindChildRecursive(guiCamera.transform, effectName);
			}
		}
		if (found != null)
		{
			return found.gameObject;
		}
		return GameObject.Find(effectName);
	}

	static Transform FindChildRecursive(Transform parent, string childName)
	{
		foreach (Transform child in parent.GetComponentsInChildren<Transform>(true))
		{
			if (child != parent && child.name == childName)
			{
				return child;
			}
		}
		return null;
	}

	static void PlayClip(GameObject target, AnimationClip clip)
	{
		if (clip == null || target.animation == null)
		{
			return;
		}
		target.animation.clip = clip;
		target.animation.Play(clip.name);
	}

	static bool IsDistanceType(ScreenEffect.EffectType type)
	{
		return type == ScreenEffect.EffectType.ALPHA_DISTANCE || type == ScreenEffect.EffectType.ALPHA_DISTANCE_FLASHING;
	}

	static bool IsAnimationType(ScreenEffect.EffectType type)
	{
		return type == ScreenEffect.EffectType.ANIMATION || type == ScreenEffect.EffectType.EXPLOSION
			|| type == ScreenEffect.EffectType.EXPLOSION_SMOKE || type == ScreenEffect.EffectType.EMP;
	}
}
