/*
 * Animates a point-light shader on this object. Start sends a fixed position, colour and ambient
 * value, and Update sends intensity, range and phase values that ramp up and then down in a
 * repeating cycle.
 */
using UnityEngine;

public class PulseLight : MonoBehaviour {

	public float PulseUpTimeInSeconds = 0.3f;
	public float PulseDownTimeInSecond = 1.0f;

	public float MaxIntensity = 5.0f;
	public float MinIntensity = 1.0f;

	public float MaxRange = 3.0f;
	public float MinRange = 1.0f;

	public Color LightColor = new Color(1.0f, 0.81f, 0.0f, 1.0f);
	public Vector3 LightPosOffset = new Vector3(0.429f, 3.392f, -0.0143f);
	


	private Material material = null;
	private float timer = 0;
	private float pulseDownTime;
	private Vector4 lightAmbient;
	private Vector4 lightColor;
	
	
	private Vector4 lightParams;

	private float intensityDelta;
	private float rangeDelta;

	// Use this for initialization
	void Start () {
		material = this.gameObject.renderer.material;
		lightColor = new Vector4(LightColor.r, LightColor.g, LightColor.b, 1);
		material.SetVector("_lightPos", this.gameObject.transform.position + LightPosOffset);
		material.SetVector("_lightColor", lightColor);
		// PulseDownTimeInSecond is the time the cycle ends, not the length of the fall; with 0.3
		// and 1.0 the light rises for 0.3 s and falls for 0.7 s.
		pulseDownTime = PulseDownTimeInSecond - PulseUpTimeInSeconds;
		lightAmbient = new Vector4(0.2f, 0.2f, 0.2f, 1.0f);
		material.SetVector( "_lightAmbient", lightAmbient);
		timer = 0.0f;

		intensityDelta = MaxIntensity - MinIntensity;
		rangeDelta = MaxRange - MinRange;
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;

		float intensity = 0.0f;
		float range = 0.0f;
		float timerT = 0.0f;

		if( timer <= PulseUpTimeInSeconds)
		{
			timerT = timer/PulseUpTimeInSeconds;
		}
		else if( timer <= PulseDownTimeInSecond)
		{
			// At 0.65 s this gives 1 − 0.35/0.7 = 0.5, so the defaults produce intensity 3 and
			// range 2.
			timerT = 1.0f - (timer - PulseUpTimeInSeconds)/pulseDownTime;
		}

		intensity = MinIntensity + intensityDelta * timerT;
		range = MinRange + rangeDelta * timerT;

		lightParams = new Vector4(intensity, range, timerT);

		material.SetVector("_lightParams", lightParams);
		
		// On the frame that passes the cycle end neither branch ran, so timerT was 0 and the
		// minimum values were sent.
		if( timer > PulseDownTimeInSecond)
		{
			timer = 0;
		}
	}
}
