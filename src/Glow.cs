/*
 * Fades the material's alpha from 0 up to 1 and back down over each m_glowRate seconds; with a
 * rate of 1, times 0.25 and 0.75 both give alpha 0.5.
 */
using UnityEngine;

public class Glow : MonoBehaviour {
	
	public float m_glowRate = 1.0f;
	Material m_mat = null;
	float m_timer = 0.0f;

	// Use this for initialization
	void Start () {
		m_mat = this.gameObject.renderer.material;
	}
	
	// Update is called once per frame
	void Update () 
	{
		Color color = m_mat.color;
		
		if(m_timer < m_glowRate/2)
			color.a = Mathf.Lerp(0,1, m_timer/m_glowRate*2);
		else
			color.a = Mathf.Lerp(1,0, (m_timer - m_glowRate/2)/m_glowRate*2);
		
		m_mat.color = color;
		m_timer += Time.deltaTime;
		
		if(m_timer >= m_glowRate)
			m_timer = 0;
	}
}
