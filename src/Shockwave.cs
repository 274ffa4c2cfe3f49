/*
 * Animates a single-ring shockwave shader. Every frame it sends the running time, a looping ring
 * value and all the wave settings, so inspector edits show up immediately.
 */
using UnityEngine;
public class Shockwave : MonoBehaviour {
	
	private Material material;
	private float timer = 0;
	
	public float SampleOffsetX = 2.0f;
	public float SampleOffsetY = 2.0f;
	
	public float IntensityX = 12.0f;
	public float IntensityY = 12.0f;
	
	public float AmplitudeX = 0.01f;
	public float AmplitudeY = 0.01f;
	
	public float ShockScale = 1.0f;
	public float debugShockLoop = 2.0f;
	
	private float shockTimer = 0;
	
	// Use this for initialization
	void Start () {
		material = this.gameObject.renderer.material;
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		material.SetFloat( "_time", timer );
		
		shockTimer += Time.deltaTime;
		
		// Restarts the ring after debugShockLoop seconds.
		if(shockTimer > debugShockLoop)
			shockTimer = 0; 
		
		float timerSquared = shockTimer * ShockScale;
		
		// Sends the squared, scaled ring time; a shockTimer of 1.5 with ShockScale 1 sends 2.25.
		material.SetFloat( "_sr2", timerSquared * timerSquared );
		material.SetFloat( "_sx", SampleOffsetX );
		material.SetFloat( "_sy", SampleOffsetY );
		material.SetFloat( "_ix", IntensityX );
		material.SetFloat( "_iy", IntensityY );
		material.SetFloat( "_ax", AmplitudeX );
		material.SetFloat( "_ay", AmplitudeY );
	}
}
