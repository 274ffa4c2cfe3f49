/*
 * Animates a two-ring shockwave shader. The inner and outer ring timers advance together, with the
 * outer one starting ShockRingDistanceInitial seconds ahead. Both restart when the inner timer
 * passes debugShockLoop, and the squared, scaled values plus every wave setting are sent each
 * frame.
 */
using UnityEngine;

public class Shockwave2 : MonoBehaviour
{
	private Material material;
	private float timer = 0;
	
	public float SampleOffsetX = 2.0f;
	public float SampleOffsetY = 2.0f;
	
	public float IntensityX = 12.0f;
	public float IntensityY = 12.0f;
	
	public float AmplitudeX = 0.01f;
	public float AmplitudeY = 0.01f;

	//for shockwave waveform the smaller the scale the stronger the shockwave should appear
	public float ShockScaleInner = 0.7f;
	public float ShockScaleOuter = 1.4f;
	
	public float ShockRingDistanceInitial = 0.1f;

	public float debugShockLoop = 2.0f;
	
	private float shockTimerInner = 0;
	private float shockTimerOuter = 1.0f;
	// Use this for initialization
	void Start () 
	{
		material = this.gameObject.renderer.material;
		shockTimerOuter = ShockRingDistanceInitial;
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		material.SetFloat( "_time", timer );

		shockTimerInner += Time.deltaTime;
		shockTimerOuter += Time.deltaTime;
		
		if(shockTimerInner > debugShockLoop)
		{
			shockTimerInner = 0;
			// Resetting both timers keeps the outer ring's fixed lead over the inner one.
			shockTimerOuter = ShockRingDistanceInitial; 
		}
		
		float timerInnerSquared = shockTimerInner * ShockScaleInner;
		float timerOuterSquared = shockTimerOuter * ShockScaleOuter;
		
		// An inner time of 1.0 s gives (1.0 × 0.7)² = 0.49; an outer time of 1.1 s gives (1.1 ×
		// 1.4)² ≈ 2.37.
		material.SetFloat( "_sri2", timerInnerSquared * timerInnerSquared );
		material.SetFloat( "_sro2", timerOuterSquared * timerOuterSquared );
		material.SetFloat( "_sx", SampleOffsetX );
		material.SetFloat( "_sy", SampleOffsetY );
		material.SetFloat( "_ix", IntensityX );
		material.SetFloat( "_iy", IntensityY );
		material.SetFloat( "_ax", AmplitudeX );
		material.SetFloat( "_ay", AmplitudeY );
	}
}
