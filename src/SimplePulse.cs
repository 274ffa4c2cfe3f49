/*
 * Scales a colour by a pulse between PulseOffset and PulseOffset + PulseAmplitude, 0.5 to 1 by
 * default, and sends it to the material every frame.
 */
using UnityEngine;

public class SimplePulse : MonoBehaviour
{
	public float PulseFrequency = 2.0f;
	public float PulseAmplitude = 0.5f;
	public float PulseOffset = 0.5f;
	public Color PulseColor = new Color(1,1,1);
	
	
	float timer = 0;
	Material material = null;

	// Use this for initialization
	void Start ()
	{
		OnEnable();
	}
	
	void OnEnable()
	{
		material = this.gameObject.renderer.material;
		timer = 0;
		// Runs Update at once, so the colour is set on enable instead of waiting for the next
		// Update.
		Update();
	}


	// Update is called once per frame
	void Update () 
	{
		timer += Time.deltaTime;
		
		float pulse = PulseOffset + Mathf.Abs(Mathf.Sin(timer * PulseFrequency)) * PulseAmplitude;
		
		Color color = PulseColor;
		color.r *= pulse;
		color.g *= pulse;
		color.b *= pulse;
		
		material.SetVector("_pulseColor", color);
	}
}
